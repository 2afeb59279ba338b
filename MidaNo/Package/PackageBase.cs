/*
 * Common base for packages received from devices. startHandbuffer binds the device, refreshes its
 * link, runs the subclass's handlePackage, and then sends the standard echo unless the subclass
 * already set a reply length. While handling, subclasses collect report entries and SQL strings in
 * the two public lists for the caller, and the event helpers add to both lists together.
 */
using System.Collections.Generic;
using SysaniaCommon;
using ZenteRia.Config;
using NormeTec;
using ZenteRia.Model.Event;
using System.Threading;
using MidaNo.Request;
using MidaNo.RequestFactory.PackageRequestFactory;

namespace MidaNo.Package
{
    public abstract class PackageBase
    {
        /// <summary>
        /// The shared DataBaseRequestHandleCenter instance, used to run SQL directly rather than
        /// queue it.
        /// </summary>
        protected DataBaseRequestHandleCenter localDataBase = DataBaseRequestHandleCenter.Instance;
        public byte[] buffer;
        public int packageOldLength;
        /// <summary>
        /// 请求重新发送
        /// </summary>
        public WaitCallback handleRequestAction { get; set; }

        /// <summary>
        /// 数据库命令列表
        /// </summary>
        public List<string> dataBaseCommandList { get; private set; }

        /// <summary>
        /// 报告事件
        /// </summary>
        public List<ReportEventInfo> reportEventList { get; private set; }

        /// <summary>
        /// Length of the reply already sent. A value below 1 means none yet, and startHandbuffer
        /// then sends the echo.
        /// </summary>
        public int sendBackLength { get; protected set; }
        /// <summary>
        /// 初始化buffer
        /// </summary>
        /// <param name="buffer"></param>
        public PackageBase(byte[] buffer)
        {
            this.buffer = buffer;
            this.dataBaseCommandList = new List<string>();
            this.reportEventList = new List<ReportEventInfo>();
        }

        public DeviceBase currentDevice { get; protected set; }
        /// <summary>
        /// 处理buffer
        /// </summary>
        /// <param name="device"></param>
        /// <param name="length"></param>
        public void startHandbuffer(DeviceBase device, int length)
        {
            this.currentDevice = device;
            this.packageOldLength = length;
            if (currentDevice != null)
                currentDevice.keepLink();
            handlePackage();
            if (sendBackLength < 1)
                sendBackLength = ImportDll.SendDeviceEcho(buffer);
        }
        protected virtual void handlePackage()
        {

        }
        #region 事件处理

        /// <summary>
        /// None is ignored. Otherwise the entry is both reported and turned into a SQL command
        /// using er, which defaults to -1.
        /// </summary>
        protected void generateEvent(GenerateEventType evt, short er = (short)-1)
        {
            if (evt == GenerateEventType.None)
                return;
            var evtInfo = ReportInfoFactory.Instance.generateEvent(currentDevice, evt, er);
            this.reportEventList.Add(evtInfo);
            dataBaseCommandList.Add(evtInfo.localEventToCmdString((int)(er)));


        }
        /// <summary>
        /// 下列的协刷卡，持卡人报警
        /// </summary>
        /// <param name="evt"></param>
        /// <param name="er"></param>
        /// <param name="cardNum"></param>
        protected void generateEvent(GenerateEventType evt, short er, long cardNum)
        {
            if (evt == GenerateEventType.None)
                return;
            var evtInfo = ReportInfoFactory.Instance.generateEvent(currentDevice, evt, er, cardNum);
            this.reportEventList.Add(evtInfo);
            dataBaseCommandList.Add(evtInfo.localEventToCmdString((int)(er), cardNum));
        }
        /// <summary>
        /// 生成中心验证事件
        /// </summary>
        /// <param name="evt"></param>
        protected void generateCenterVerifyEvent(GenerateEventType evt, DEVICE_EVENT devevt)
        {
            if (evt == GenerateEventType.None)
                return;

            // Unlike the other overloads, the entry is built from the raw device event, and its
            // SQL comes from eventGenerateCommand.
            var evtInfo = ReportInfoFactory.Instance.generateEvent(currentDevice, devevt, evt);
            this.reportEventList.Add(evtInfo);
            dataBaseCommandList.Add(evtInfo.eventGenerateCommand());
        }
        /// <summary>
        /// 生成设备上线事件
        /// </summary>
        protected void generateOnlineEvent()
        {
            handLeEventList(ReportInfoFactory.Instance.generateOnOffLineEvent(currentDevice, true));
            // The online flag is written directly rather than queued, so it is stored even if the
            // command list is never run.
            DataBaseRequestHandleCenter.Instance.localRequestOk(currentDevice.generalOnlineOfflineCmd(1), null);
        }

        protected void handLeEventList(List<ReportEventInfo> newEventList)
        {
            foreach (var evtInfo in newEventList)
            {
                this.reportEventList.Add(evtInfo);
                // Status events are reported but add no SQL command.
                if (!(evtInfo.sysaniaEvent is SysaniaStatusEvent))
                    dataBaseCommandList.Add(evtInfo.eventGenerateCommand());
            }
        }
        #endregion

        protected void updateController(DEVICE_CONFIGURATION config)
        {
            // A ServerPort of 0 marks a package without configuration, so the stored name and
            // addresses are kept.
            if (config.ServerPort != 0)
            {
                this.currentDevice.deviceName = config.DeviceName;
                this.currentDevice.ip = config.MyPAddr.getIPAddress();
                this.currentDevice.mask = config.SubNetMask.getIPAddress();
                this.currentDevice.gateway = config.GatePAddr.getIPAddress();
            }
        }
    }
}
