/*
 * Turns a device's reply listing its firmware versions into one text message for the client.
 * handlePackage reads two tunnel-mask bytes and checks that the rest is whole 17-byte records. It
 * tags each record whose mask bit is set with its slot number and passes the tagged records to
 * doHandleData through whetherCallHandlePackage. doHandleData reads the tag from each record's
 * last byte, decodes the preceding 16 bytes as ASCII and builds one labelled line for each tag
 * from 1 to 5.
 */
using SysaniaCommon;
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Model.common;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Package.Send;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZenteRia.NewAccess.PackageHandler
{
	public class AckUploadDevVersionHandler: HandlerBase
	{
		/// <summary>
		/// Each version record is 17 bytes: 16 bytes of ASCII version text and a last byte that
		/// handlePackage overwrites with the slot number.
		/// </summary>
		protected override int packageLength
		{
			get { return 7+8+2; }
		}

		protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
		{
		    var bytes = itemsToBytesList(dataList);
			ClientMsgModel model=new ClientMsgModel(EnumClientMsgType.DEVICEOPERATION);
		    model.businessType = (int) EnumDeviceOperationBusinessType.GETPERSISTSN;
		    
		    // With no tagged records the client still gets the heading message, only without any
		    // version lines.
		    if (bytes.Count > 0)
		    {
		        StringBuilder sb=new StringBuilder();
		        foreach (var item in bytes)
		        {
		            byte tunnel = item[item.Length - 1];
		            string st= new System.Text.ASCIIEncoding().GetString(item,0, item.Length -1);
		            Logger.Debug(string.Format("当前通道：{0}  版本信息:{1}", tunnel, st));
		            // Tags other than 1 to 5 are logged above but add no line to the message.
		            if (tunnel == 1)
		            {
		                sb.Append($"网关1-{st.Replace("-","")} \r");
		            }
		            else if (tunnel == 2)
		            {
		                sb.Append($"A门2-{st.Replace("-", "")} \r");
		            }
                    else if (tunnel == 3)
		            {
		                sb.Append($"A门3-{st.Replace("-", "")} \r");
		            }
                    else if (tunnel == 4)
		            {
		                sb.Append($"B门4-{st.Replace("-", "")} \r");
		            }
                    else if (tunnel == 5)
		            {
		                sb.Append($"B门5-{st.Replace("-", "")} \r");
		            }
		        }
		        model.msg = $"设备版本信息！\r {sb.ToString()}";
		        Logger.Debug(string.Format("版本信息:{0}", model.msg));
                postMessageToClient(package, model);
		    }
		    else
		    {
		        model.msg = "设备版本信息！";
		        Logger.Debug(string.Format("版本信息:{0}", model.msg));

		        postMessageToClient(package, model);
		    }

		}

	    public override void handlePackage(ReceivePackageData packAgeInfo)
	    {
	        // Unlike the base version, this override reads only the first data block and sends the
	        // next instruction directly after doHandleData.
	        var list = packAgeInfo.dataList;
            // Requires the two mask bytes plus at least one full record, 19 bytes in all. Anything
            // shorter is answered with a failure ack whose payload is [0, 0].
            if (list != null && list[0].Length >= (2 + packageLength))
            {
                byte[] curTunnels=new byte[]{list[0][0], list[0][1] };
                byte[] devData = new byte[list[0].Length - 2];
                Array.Copy(list[0], 2, devData, 0, devData.Length);
                ///判断是否符合版本协议
                if (devData.Length % packageLength > 0)
                {
                    Logger.Error(string.Format("上传设备版本时，数据长度错误。接收：{0} 单个版本长度：{1}",devData.Length, packageLength));
                    ackCrc(packAgeInfo, 0, new byte[1]);
                    return ;
                }
                // Prepending one zero-filled record shifts the device's records so that slot i
                // lines up with mask bit i, which leaves slot 0 as padding. Example: mask byte
                // 0x06 with 34 data bytes gives 51 bytes and three slots. Slot 0 has bit 0 clear
                // and is only logged, while slots 1 and 2 are kept and tagged 1 and 2.
                devData = new byte[1 + 16].Concat(devData).ToArray<byte>();
                List<ReceiveDataItem> datalist = new List<ReceiveDataItem>();
                int count = getPackageCount(devData.Length);
                List<byte[]> subData = new List<byte[]>();
                ReceiveDataItem dataItem = new ReceiveDataItem();
                for (byte i = 0; i < count; i++)
                {
                    byte[] subItem = new byte[packageLength];
                    Array.Copy(devData, i * packageLength, subItem, 0, subItem.Length);
                    // Bits 0 to 7 come from the first mask byte and bits 8 and up from the second.
                    // For i of 8 or more the first test shifts the byte to zero, so only the
                    // second byte decides.
                    if (((curTunnels[0] >> i) & 0x01) > 0 || (i >= 8 && ((curTunnels[1] >> (i - 8)) & 0x01) > 0))
                    {
                        // The record's last byte is replaced by its slot number, which
                        // doHandleData reads back as the tag.
                        subItem[subItem.Length - 1] = i;
                        subData.Add(subItem);
                    }
                    else
                    {
                        Logger.Debug(string.Format("当前位：{0} 没有提供版本：{1}", i, BitConverter.ToString(subItem)));
                    }

                }
                dataItem.headerData = packAgeInfo.header;
                dataItem.dataList = subData;
                datalist.Add(dataItem);
                if (whetherCallHandlePackage(packAgeInfo, datalist))
                {
                    doHandleData(packAgeInfo, datalist);
                    packAgeInfo.client.sendNextInstruction();
                }
            }
            else
            {
                ackCrc(packAgeInfo, 0, new byte[1]);
                
            }
           

	    }



    }
}
