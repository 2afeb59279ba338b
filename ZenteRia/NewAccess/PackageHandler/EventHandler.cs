/*
 * Turns uploaded 32-byte event records into events that are published and stored, and reports
 * upload progress to the client. Records starting with 0xa1 go through the event factory. When the
 * packet answers a SendEventPackage, that package's counters track how many records arrived in
 * this packet and in the whole upload, and they decide between a progress message and a completion
 * message. The packet is then acknowledged with status 1 before the events are reported.
 */
using System;
using System.Collections.Generic;
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Model.common;
using MidaNo;
using ZenteRia.Model;
using ZenteRia.Model.Event;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Service;
using SysaniaCommon;
using SysaniaCommon.Events;
using ZenteRia.Events;

namespace ZenteRia.NewAccess.PackageHandler
{
	public class EventHandler : HandlerBase
	{
        /// <summary>
        /// Reused buffer of SQL insert commands, emptied after every reportEvent call.
        /// </summary>
        List<string> cmds = new List<string>();
		protected override int packageLength
		{
			get { return 32; }
		}

        void reportEvent(List<ReportEventInfo> list)
        {
            EventAggregator.Instance.GetEvent<ZenteRia.Events.GenerateEvent>().Publish(list);
            
            foreach (var item in list)
            {
                cmds.Add(item.eventGenerateCommand());
            }
            if (cmds.Count > 0)
            {
                localDataBase.localInsertDataBase(cmds);
            }
            cmds.Clear();
        }

		protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
		{
           var bytes= itemsToBytesList(dataList);
			List<ReportEventInfo> listToReport = new List<ReportEventInfo>();
		   SendEventPackage sendPackage=null;
		   if (package.responsiveForCmd != null && package.responsiveForCmd is SendEventPackage)
		   {
			   sendPackage = (SendEventPackage) package.responsiveForCmd;
           }
           else if (package.responsiveForCmd != null)
           {
               Logger.Debug(string.Format("事件处理器中：发送包类型：{0}",package.responsiveForCmd.packageName));
           }
           else
           {
               Logger.Debug(string.Format("事件处理器中 后端发送包是空的"));
           }
            foreach (var item in bytes)
            {
               
                if (item[0] == 0xa1 && item.Length == packageLength)
                {
                    // The factory may return several events per record. Each one gets this
                    // packet's tunnel index and a fromSource of 1 before being queued.
                    var list = ReportInfoFactory.Instance.generateEventByEventBytes((DeviceBase)package.client.currentDev, item, package.tunnelIndex);
                    foreach (var reportEventInfo in list)
                    {
                        reportEventInfo.tunnelIndex = package.tunnelIndex;
                        reportEventInfo.fromSource = 1;
                    }
                    listToReport.AddRange(list);
                }
                else
                {
                    Logger.Info(string.Format("接收到的事件包错误：包头 {0} , 包长 {1}", item[0], item.Length));
                }
                // The counters grow for every record, including rejected ones, so progress counts
                // records received rather than events generated.
                if (sendPackage != null)
                {
                    sendPackage.currentUpEventCount++;
                    sendPackage.oneUpEventCount++;
                }
              

            }
			//确认报文
			if (sendPackage != null && sendPackage.oneUpEventCount > 0)
			{
			    // currentUpEventCount accumulates across packets, while oneUpEventCount covers
			    // only this packet. Example: with eventCount 10, a packet of 4 records reaches 4
			    // of 10 and posts a progress message with 4. A following packet of 6 reaches 10
			    // and posts the completion message.
			    if (sendPackage.currentUpEventCount >= sendPackage.eventCount)
			    {
					ClientMsgModel model_Copy = new ClientMsgModel(EnumClientMsgType.UPLOADPERC);
			        model_Copy.businessType = 1999;
					model_Copy.msg = "库存事件上传完成！ \r " + string.Format("已上传事件数：{0} 等待后续上传...", sendPackage.oneUpEventCount);
					model_Copy.CurrentValue = 1000000;
					postMessageToClient(package, model_Copy);
			    }
			    else
			    {
                    package.client.currentSendPackage = sendPackage;
                    //连续发送事件的情况
			        ClientMsgModel model = new ClientMsgModel(EnumClientMsgType.UPLOADPERC);
			       
			        model.businessType = 103;
			        model.msg = string.Format("已上传事件数：{0} 等待后续上传...", sendPackage.oneUpEventCount);
			        model.CurrentValue = sendPackage.oneUpEventCount;
			        postMessageToClient(package, model);

			    }
                // Reset so that the next packet's count starts from zero.
                sendPackage.oneUpEventCount = 0;
			}
            else
            {
                Logger.Debug($"非后端请求上传事件：temp是空的");
            }
            // The ack is the single byte 1, and it is sent before the events are published and
            // written.
            ackCrc(package);
                Logger.Debug($"生成 {listToReport.Count} 条事件数据 缓存");
				reportEvent(listToReport);
		}


	}
}
