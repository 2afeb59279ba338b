/*
 * Reacts to a duress alarm from a device. It acknowledges the packet, notifies the client, then
 * publishes one generated event and writes it to the local database. The event is built from the
 * client's current device alone; the received bytes are not passed to the factory.
 */
using System.Collections.Generic;
using System.Linq;
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Service;
using SysaniaCommon;
using ZenteRia.Model.Event;
using SysaniaCommon.Events;
using ZenteRia.Events;

namespace ZenteRia.NewAccess.PackageHandler
{
	public class DuressAlarmHandler : HandlerBase
	{
        /// <summary>
        /// Reused buffer of insert commands; reportEvent clears it after each batch.
        /// </summary>
        List<string> cmds = new List<string>();
		protected override int packageLength
		{
			get { return 0; }
		}

		void reportEvent(List<ReportEventInfo> list)
		{
            EventAggregator.Instance.GetEvent<ZenteRia.Events.GenerateEvent>().Publish(list);
            foreach (var item in list)
            {
                cmds.Add(item.eventGenerateCommand());
                Logger.Debug(string.Format("生成胁迫事件 sql语句：{0}", cmds.Last()));
            }
            if (cmds.Count > 0)
            {
                // Skipped for an empty list, so no database call is made without commands.
                localDataBase.localInsertDataBase(cmds);
            }
            cmds.Clear();
		}

		protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
		{
         var bytes= itemsToBytesList(dataList);
            List<ReportEventInfo> listToReport = new List<ReportEventInfo> ();
            Logger.Debug("胁迫报警接收");
            listToReport.Add(ReportInfoFactory.Instance.generateEventByDuressAlarmBytes(package.client.currentDev, null));
			ackCrc(package);
            postMessageToClient(package, null);
            reportEvent(listToReport);
				
			
		}

	
	}
}
