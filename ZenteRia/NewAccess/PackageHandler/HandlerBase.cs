/*
 * Provides the shared flow for handlers of received device packets. handlePackage cuts each data
 * block into an optional header and fixed-size records of packageLength bytes, then asks
 * whetherCallHandlePackage whether to go on. If so, it calls the subclass's doHandleData and may
 * trigger the client's next instruction. whetherToContinue stops handling when a reply reports the
 * device as busy, and otherwise marks the answered command as acknowledged. The other helpers
 * build acks, send packages and store tunnel CRCs, and the static fields are shared by every
 * handler instance.
 */
using SysaniaCommon;
using ZenteRia.Model;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Job;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Model.common;
using ZenteRia.NewAccess.NewAccessExceptions;
using ZenteRia.NewAccess.Network;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.Service;
using NormeTec;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;


namespace ZenteRia.NewAccess.PackageHandler
{
	using AckType = ZenteRia.NewAccess.Package.Send.AckType;

	public abstract class HandlerBase : IPakcageHandler
	{
		
        /// <summary>
        /// Set from outside and shared by all handlers. The calls here invoke it directly, so it
        /// must be assigned before any packet is handled, or the call throws
        /// NullReferenceException.
        /// </summary>
        public static Action<object, object> postMessageToClient;
        /// <summary>
        /// CRC entries shared by all handler instances. They are looked up by CRC type and tunnel
        /// id and removed once used.
        /// </summary>
        public static List<NewAccessCRC> deviceTunnelMapCrc= new List<NewAccessCRC>();
        public static TunnelPriFingerHandlerJob tunnelPriFingerHanderJob = TunnelPriFingerHandlerJob.Instance;
        /// <summary>
        /// Used by the event-reporting subclasses to run batched insert commands.
        /// </summary>
        protected DataBaseRequestHandleCenter localDataBase = DataBaseRequestHandleCenter.Instance;
		
		
		/// <summary>
		/// Receives the records already split by handlePackage, grouped per data block together
		/// with that block's header.
		/// </summary>
		protected abstract void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList);

		/// <summary>
		/// Record size in bytes. Each data block must be a whole number of records after its
		/// header.
		/// </summary>
		protected abstract int packageLength { get; }

		public virtual void handlePackage(ReceivePackageData packAgeInfo)
		{
			List<byte[]> list = packAgeInfo.dataList;
			if (list != null && list.Count > 0)
			{
				List<ReceiveDataItem> datalist = new List<ReceiveDataItem>();
				foreach (byte[] item in list)
				{
                    // An empty block produces no item at all, rather than an item with no records.
                    if (item.Length == 0)
                        continue;
					// Throws NewAccessDataReceivedException on a bad length, which leaves
					// handlePackage before doHandleData runs for any block of the packet.
					int count = getPackageCount(item.Length - dataHeaderLength,packAgeInfo);

					ReceiveDataItem dataItem = new ReceiveDataItem();
					List<byte[]> subData = new List<byte[]>();
					if (dataHeaderLength > 0)
					{
						byte[] dataHeader = new byte[dataHeaderLength];
						Array.Copy(item, 0, dataHeader, 0, dataHeader.Length);
						dataItem.headerData = dataHeader;
					}
					// Example: with packageLength 16 and no header, a 48-byte block gives three
					// records copied from offsets 0, 16 and 32.
					for (int i = 0; i < count; i++)
					{
						byte[] subItem = new byte[packageLength];
						Array.Copy(item, i * packageLength + dataHeaderLength, subItem, 0, subItem.Length);
						subData.Add(subItem);
					}
					dataItem.dataList = subData;
					datalist.Add(dataItem);
				}

                if (whetherCallHandlePackage(packAgeInfo, datalist))
                {
                    doHandleData(packAgeInfo, datalist);
                  var unfinishedDatas= packAgeInfo.client.unfinishedDatas;
                    // The next instruction is held back while the client still has unfinished data
                    // for this tunnel index under the key packageType minus THIRD. It is never
                    // sent for immediate reports.
                    if (unfinishedDatas==null
                        ||unfinishedDatas.Count==0
                        ||!unfinishedDatas.ContainsKey(packAgeInfo.tunnelIndex)
                        ||!unfinishedDatas[packAgeInfo.tunnelIndex].ContainsKey((byte)(packAgeInfo.packageType - Constant.PackageType.THIRD))
                        )
                    {
                        if (packAgeInfo.packageType != PackageType.IMMEDIATELY_REPORT)
                        packAgeInfo.client.sendNextInstruction();
                    }
                    
                    
                }
			}
		}


        /// <summary>
        /// Returns true except for the busy reply, so packet types up to THIRD always continue.
        /// </summary>
        public virtual bool whetherToContinue(ReceivePackageData package, List<ReceiveDataItem> dataList)
        {
           
            bool returnVal = true;
            // Only reply packet types above THIRD are checked. The command they answer is marked
            // as acknowledged unless the device answers busy.
            if (package.packageType > PackageType.THIRD)
            {
                var list = itemsToBytesList(dataList);
                // Only the first byte of the first record is tested, and only when at least one
                // non-empty record exists.
                if (list != null && list.Count > 0 && list[0].Length > 0 && list[0][0] == 0x02)
                {
                    returnVal = false;
                    ClientMsgModel model = new ClientMsgModel(EnumClientMsgType.NOTICE);
                    model.t = list;
                    postMessageToClient(package, model);
                    //重置通道控制适中，防止通道持续忙，不执行后续指令
                    package.client.resetControlForTunnel(package.tunnelIndex);
                    package.client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt(61, 4, package.client.currentDev.di, package.tunnelId,
				   $"设备{package.client.currentDev.deviceName} -> 通道逻辑ID：{package.tunnelId} 通道索引：{package.tunnelIndex} {(package.responsiveForCmd!=null ? "指令："+package.responsiveForCmd.packageName+"尚未执行完成！" : "")} 设备正忙，不再执行该通道后续指令。",
				   $"设备{package.client.currentDev.deviceName}");

                }
                //确认报文
                else if (package.responsiveForCmd != null && package.responsiveForCmd is SendTunnelPackage)
                {
                    SendTunnelPackage temp = (SendTunnelPackage) package.responsiveForCmd;
                    temp.updateCmdAckTypeByEtm(AckType.ACK_SUCCESS, temp.etm);
                
                }
            }
            
            return returnVal;
        }

        /// <summary>
        /// 是否继续处理当前包
        /// </summary>
        /// <param name="package"></param>
        /// <param name="dataList"></param>
        /// <returns></returns>
        public bool whetherCallHandlePackage(ReceivePackageData package, List<ReceiveDataItem> dataList)
        {
            bool returnResult = true;
                   
            if (whetherToContinue(package, dataList))
            {
                // Allows the client to run its next command only when handling goes on and the
                // packet is not an immediate report. A busy reply leaves the flag as it was.
                if (package.packageType != PackageType.IMMEDIATELY_REPORT)
                package.client.setCanExeNextComm(true);
                returnResult = true;
            }
            else
            {
                returnResult = false;
            }
         
            return returnResult;

        }
    /// <summary>
    /// Flattens the records of all items in order, skipping items whose record list is null; an
    /// empty input gives an empty list.
    /// </summary>
    protected List<byte[]> itemsToBytesList(List<ReceiveDataItem> list)
		{
			List<byte[]> newList = new List<byte[]>();
			foreach (var item in list)
			{
			    if (item.dataList != null)
			    {
			        newList.AddRange(item.dataList);
			    }
			}
			return newList;
		}

		/// <summary>
		/// Subclasses override this to strip a header from each block, and the header bytes are
		/// kept in headerData.
		/// </summary>
		protected virtual int dataHeaderLength
		{
			get { return 0; }
		}


        /// <summary>
        /// Tolerates a remainder of one byte, which the integer division drops. Example with
        /// packageLength 16: 33 bytes gives 2 records, while 34 bytes throws after logging the
        /// packet's metadata.
        /// </summary>
        public int getPackageCount(int len,ReceivePackageData packAgeInfo=null)
		{
            if (len % packageLength > 1)
            {
                if (packAgeInfo != null && packAgeInfo.metadataDataList != null)
                {
                    foreach (byte[] devData in packAgeInfo.metadataDataList)
                    {
                        Logger.Error(string.Format("包长度错误异常 包类型：{0} 设备：{1} 通道逻辑ID：{2} 通道索引：{3} 接收到的元数据：{4}", packAgeInfo.packageType, packAgeInfo.client.currentDev.deviceName, packAgeInfo.tunnelId, packAgeInfo.tunnelIndex, BitConverter.ToString(devData)));
                    }
                }
				throw new NewAccessDataReceivedException("数据长度不是完整的包");
            }
            return len / packageLength;
		}
        /// <summary>
        /// Hands the package to the client's sendData path, unlike sendDataRightNow, which uses
        /// sendRightNowPackage.
        /// </summary>
        public void sendData(NetworkClient client, SendBase package)
        {

            client.sendData(package);
        }

        /// <summary>
        /// 立即发送数据
        /// </summary>
        /// <param name="client"></param>
        /// <param name="package"></param>
        public void sendDataRightNow(NetworkClient client, SendBase package)
        {

            client.sendRightNowPackage(package);
        }

        /// <summary>
        /// Sends through the current device on an AccessTunnel with tunnelIndex 0.
        /// </summary>
        public void sendBroadcastPacket(NetworkClient client, SendBase package)
        {

            client.currentDev.sendData(new AccessTunnel() {tunnelIndex = 0}, package);
        }

	
	
	    /// <summary>
	    /// Builds the ack from the received packet's header plus the payload and sends it through
	    /// sendDataRightNow.
	    /// </summary>
	    public void ack(ReceivePackageData receive, byte[] data)
	    {
	        CommonAckPackage package = new CommonAckPackage(receive.header, data);
            sendDataRightNow(receive.client, package);

	    }


        public void updatePriCrc(int tunnelId, UInt32 crc)
        {
            AccessTunnelService.Instance.updatePriCrc(tunnelId,crc);
        }

        public void updateTimeCrc(int tunnelId, UInt32 crc)
        {
            AccessTunnelService.Instance.updateTimeCrc(tunnelId,crc);
        }

        /// <summary>
        /// Reads the CRC from bytes 1 to 4 of the record, skipping its first byte, in
        /// BitConverter's platform byte order.
        /// </summary>
        public void updatePriCrcByDataItems(int tunnelId, byte[] data)
        {
            updatePriCrc(tunnelId, BitConverter.ToUInt32(data, 1));
        }
        public void updateTimeCrcByDataItems(int tunnelId, byte[] data)
        {
            updateTimeCrc(tunnelId, BitConverter.ToUInt32(data, 1));
        }
        /// <summary>
        /// The payload is the status byte followed by data. Example: ok 1 with new byte[4] sends
        /// [1,0,0,0,0], and with data null it sends just [ok].
        /// </summary>
        public void ackCrc(ReceivePackageData package,byte ok=1, byte[] data = null)
	    {
	        byte[] temp = null;
	        if (data != null)
	        {
	             temp = new byte[1 + data.Length];
	            Array.Copy(data, 0, temp, 1, data.Length);
	        }
	        else
                temp = new byte[1];

            temp[0] = ok;
	        ack(package, temp);

        }
        /// <summary>
        /// Does nothing here; subclasses may override it.
        /// </summary>
        public virtual void postMsgToClient(ReceivePackageData package, List<ReceiveDataItem> dataList)
        {
           

        }
    }
}
