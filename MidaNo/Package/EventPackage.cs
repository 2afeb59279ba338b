/*
 * Handles an event package. Every event is pulled from the buffer through the native library,
 * devices on old firmware get them sorted by time, and each event is dispatched by package type to
 * a virtual hook. Report events become report entries and queued SQL through the base class, while
 * the command, parameter, status and finger hooks are empty here for subclasses to fill. For a 4G
 * access device the package reply is produced by the device, which stops the base class from
 * sending the standard echo.
 */
using System;
using System.Collections.Generic;
using MidaNo.Request;
using SysaniaCommon;
using System.Runtime.InteropServices;
using ZenteRia.Model.Event;
using ZenteRia.Events;


namespace MidaNo.Package
{
    public class EventPackage
        : PackageBase 
    {
        public EventPackage(byte[] buffer)
            : base(buffer)
        {
            
        }
        protected override void handlePackage()
        {
            device_Events();
        }

        /// <summary>
        /// Unmanaged memory the size of DEVICE_EVENT receives the native result. A nonzero return
        /// means an event was written and is copied into evt, and the memory is freed either way.
        /// </summary>
        private bool getEvent(byte[] buffer, ref DEVICE_EVENT evt)
        {
            IntPtr tempHandle = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DEVICE_EVENT)));
            bool result = false;
            if (ImportDll.GetEvents(buffer, tempHandle) != 0)
            {
                evt = (DEVICE_EVENT)Marshal.PtrToStructure(
                   tempHandle, typeof(DEVICE_EVENT));
                result = true;
            }
            Marshal.FreeHGlobal(tempHandle);
            return result;
        }
        /// <summary>
        /// 如果不是新版本，要对事件进行排序
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        private List<DEVICE_EVENT> getEvents(byte[] buffer)
        {
            List<DEVICE_EVENT> result = new List<DEVICE_EVENT>();
            // The loop stops only when GetEvents returns 0, so each call on the same buffer must
            // yield the next event.
            while (true)
            {
                DEVICE_EVENT evt = new DEVICE_EVENT();
                if (getEvent(buffer, ref evt))
                {
                    result.Add(evt);
                }
                else
                    break;
            }

            // Sorts ascending by EventTime, so times 30, 10, 20 become 10, 20, 30. List.Sort is
            // not stable, so events with equal times may swap.
            if (!this.currentDevice.NewVersion)
                result.Sort((DEVICE_EVENT left,DEVICE_EVENT right)=>{
                    if (left.EventTime > right.EventTime)
                        return 1;
                    else if (left.EventTime < right.EventTime)
                        return -1;
                    else        // == 
                        return 0;
                });
            return result;
        }
        /// <summary>
        /// 设备上传事件，包含报告事件、命令事件等。
        /// 设备上传的数据是按照先进后出的原则将事件压入缓冲区的，所以在后台解析事件时也需要按照这个原则来。
        /// </summary>
        protected virtual int device_Events()
        {
            var eventList = this.getEvents(buffer);
            // Counts every event read, including those whose package type has no case below.
            int eventCount = eventList.Count;
            foreach (var evt in eventList)
            {
                // Package types without a case are skipped silently.
                switch ((EventPackageType)evt.Package)
                {
                    case EventPackageType.ReportEvent:
                        this.event_Report(evt);
                        break;
                    case EventPackageType.Command:
                        this.event_Command(evt);
                        break;
                    case EventPackageType.CurrentParms:
                        this.event_DevParms(evt);
                        break;
                    case EventPackageType.CurrentStatus:
                        this.event_DevStatus(evt);
                        break;
                    case EventPackageType.FingerEvent:
                        this.event_FingerEvent(evt);
                        break;
                }

            }

            if (currentDevice is FourGAccessDevice)
            {
                // A reply length of 1 or more here makes startHandbuffer skip SendDeviceEcho.
                this.sendBackLength= (currentDevice as FourGAccessDevice).handleFourGRequest(buffer);
            }
            return eventCount;
        }

        protected virtual void event_Report(DEVICE_EVENT evt, bool specialEventNum = false)
        {
            this.handleEvent_Report(evt, specialEventNum);
        }
        /// <summary>
        /// 设备上传的报告事件处理
        /// </summary>
        /// <param name="evt"></param>
        /// <param name="specialEvent"></param>
        protected virtual void handleEvent_Report(DEVICE_EVENT evt, bool specialEventNum = false)
        {
            // handleEventTime runs before the factory reads the event.
            evt.handleEventTime();

            handLeEventList(ReportInfoFactory.Instance.CreateReportEvent(currentDevice, evt, specialEventNum));

        }

        protected void handleRemoteControl(DEVICE_EVENT evt)
        {
            // Only acts when the device's current request is a RemoteControlRequest; a None result
            // generates no event.
            var request = this.currentDevice.getCurrentRequest(false) as RemoteControlRequest;
            if (request == null)
                return;
            var type = request.handleRemoteCommand(evt);
            if (type != GenerateEventType.None)
                generateEvent(type);

        }

        protected void updateMainwareVersion(int mv)
        {
            currentDevice.mv = mv;
            // The in-memory version changes at once, while the database change is only queued in
            // dataBaseCommandList.
            dataBaseCommandList.Add(string.Format("update device set mv={0} where di ={1}", mv, currentDevice.di));
        }

        protected void doHandleEvent(DEVICE_EVENT evt)
        {
        }
        /// <summary>
        /// 设备上传的命令 处理函数
        /// </summary>
        /// <param name="evt"></param>
        protected virtual void event_Command(DEVICE_EVENT evt)
        {

        }
        protected virtual void event_FingerEvent(DEVICE_EVENT evt)
        {
        }
        /// <summary>
        /// 更改设备状态
        /// </summary>
        /// <param name="evt"></param>
        protected virtual void event_DevStatus(DEVICE_EVENT evt)
        {

        }
        /// <summary>
        /// 校时
        /// </summary>
        /// <param name="evt"></param>
        protected virtual void event_DevParms(DEVICE_EVENT evt)
        {

        }
    }
}
