/*
 * Handles cabin device event packets. After base event processing, it reads the device's network
 * configuration from the packet until one is stored. Once cabinDev.dev has a non-zero ServerPort,
 * each packet forwards one queued request, with the stored configuration written into the buffer
 * first except for settings-changing requests. Device-parameter events queue a cabin_dev update,
 * event type 112 updates the mainware version, and command events go to remote-control handling.
 */
using System;
using SysaniaCommon;
using MidaNo.Request;
using MidaNo.RequestFactory.PackageRequestFactory;

namespace MidaNo.Package
{
    /// <summary>
    ///     Represents the cabin event package class.
    /// </summary>
    public class CabinEventPackage : EventPackage
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="CabinEventPackage" /> class.
        /// </summary>
        public CabinEventPackage(Byte[] buffer) : base(buffer)
        {
        }

        private CabinDevice cabinDev
        {
            get { return currentDevice as CabinDevice; }
        }

        #region 基本功能实现

        protected override Int32 device_Events()
        {
            // Runs before the forwarding check so that a configuration found in this packet
            // enables forwarding in the same call.
            getDev();
            // i is the count of reported events, used only for the log and the return value.
            Int32 i = base.device_Events();


            if (cabinDev.dev.ServerPort != 0)
            {
                ControllerRequestBase request = this.currentDevice.getRequest();
                if (request != null)
                {
                    Logger.Debug(string.Format("{0}:事件上报条数{2}---处理请求：{1}",this.currentDevice.deviceName, request, i));
                    ImportDll.ReadNetConfigration(buffer);
                    //写配置相关的
                    if (request is ChangeDeviceSettingsRequest)
                    {
                        // Settings-changing requests send the buffer without the stored
                        // configuration copied into it.
                        this.sendBackLength = request.SendRequest(buffer);
                    }
                    else
                    {
                        //读配置
                        readConfig();
                        // Other requests get the stored configuration written into the buffer by
                        // readConfig before sending.
                        sendBackLength = request.SendRequest(buffer);
                    }

                    //看来转发完终端请求后，读取设备发送出去的终端是否有未处理的终端请求
                    if (request is CabinRequestFinishedRequest)
                    {
                        // Once a CabinRequestFinishedRequest is sent, handleRequestAction also
                        // runs with a BurningUnhandleRequestFactory.
                        this.handleRequestAction(new BurningUnhandleRequestFactory());
                    }
                }
            }
            return i;
        }

        private void getDev()
        {
            // Reads only while no configuration is stored; a packet whose ServerPort is zero
            // leaves it unknown, and the next packet tries again.
            if (cabinDev.dev.ServerPort == 0)
            {
                IntPtr ConfigInfoPtr = ImportDll.ReadNetConfigration(buffer);

                DEVICE_CONFIGURATION ConfigInfo = (DEVICE_CONFIGURATION)System.Runtime.InteropServices.Marshal.PtrToStructure(
                    ConfigInfoPtr, typeof(DEVICE_CONFIGURATION));

                if (ConfigInfo.ServerPort != 0)
                {
                    cabinDev.dev = ConfigInfo;
                    // When Equals reports a difference from the current device, the controller is
                    // updated, the local row rewritten and the region tree refreshed.
                    if (!ConfigInfo.Equals(this.currentDevice) && ConfigInfo.ServerPort != 0)
                    {
                        updateController(ConfigInfo);
                        localDataBase.localRequestOk(ConfigInfo.getUpdateString(currentDevice.di),null);
                        this.handleRequestAction(new RefreshRegionTreeRequestFactory());
                    }
                }
            }

        }

        private void readConfig()
        {
            if (cabinDev.dev.ServerPort != 0)
            {
                IntPtr ConfigInfoPtr = ImportDll.ReadNetConfigration(buffer);

                DEVICE_CONFIGURATION ConfigInfo = (DEVICE_CONFIGURATION)System.Runtime.InteropServices.Marshal.PtrToStructure(
                    ConfigInfoPtr, typeof(DEVICE_CONFIGURATION));

                // Overwrites the configuration area in the buffer with the stored cabinDev.dev.
                System.Runtime.InteropServices.Marshal.StructureToPtr(cabinDev.dev, ConfigInfoPtr, true);
            }
        }

        #endregion

        protected override void event_Report(DEVICE_EVENT evt, Boolean specialEventNum = false)
        {
            switch (evt.EventType)
            {
                // Type 112 carries a mainware version in Owner and still goes on to the normal
                // report handling below.
                case 112:
                    this.updateMainwareVersion(evt.Owner);
                    break;
            }



            this.handleEvent_Report(evt, specialEventNum);
        }

        protected override void event_DevParms(DEVICE_EVENT evt)
        {
            // Queued in dataBaseCommandList rather than run here; LockA to LockD and LockS map to
            // NST, NND, SOT, EOT and TOT for the current di.
            this.dataBaseCommandList.Add(string.Format("UPDATE cabin_dev SET NST={0}, NND={1},SOT={2},EOT={3},TOT={4} WHERE DI={5}",
                evt.LockA, evt.LockB, evt.LockC, evt.LockD, evt.LockS, this.currentDevice.di));
        }

        protected override void event_Command(DEVICE_EVENT evt)
        {
            this.handleRemoteControl(evt);
        }
    }
}
