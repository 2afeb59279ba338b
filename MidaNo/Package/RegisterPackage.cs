using System;
using System.Linq;
using ZenteRia.Model.Event;
using System.Data;
using NormeTec;
using MidaNo.Request;
using SysaniaCommon;
using ZenteRia.Config;
using System.Diagnostics;
using MidaNo.RequestFactory.PackageRequestFactory;
using ZenteRia.Model;

namespace MidaNo.Package
{
    /// <summary>
    /// 与设备的通讯协议中包含两种通用的udp类型，一种是设备主动发送到服务器，如事件，状态等数据。
    /// 如果服务器不响应，设备端会缓存这些数据由设备端规定的时间主动重发；一种是设备连接服务器后，
    /// 设备根据规定的心跳时间给服务器发送自己的ip等这样的配置数据通知服务器，这个心跳包称为注册包
    /// 这个类便是设备注册包
    /// </summary>
    public abstract class RegisterPackage
        : PackageBase
    {
        /// <summary>
        /// 是否检测设备上传的厂商代码，
        /// flase  协议包中没有厂商选项，无法检测厂商代码
        /// true   协议包中有厂商选项，但是本系统暂不支持厂商检测
        /// </summary>
        public bool checkManufacturerCode { get; protected set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        public DeviceType deviceType { get; protected set; }

        /// <summary>
        /// 设备序列号
        /// </summary>
        public long deviceId { get; private set; }
        /// <summary>
        /// 是否为新建设备
        /// </summary>
        public bool bNewDevice { get; private set; }

        /// <summary>
        /// 此注册包是否有效
        /// 注册包中可能不包含厂商信息，也有可能来自不允许接入的设备。
        /// </summary>
        public bool registerOk { get; private set; }

        /// <summary>
        /// 初始化设备序列号，检测厂商信息
        /// </summary>
        /// <param name="buffer"></param>
        public RegisterPackage(byte[] buffer,
            bool checkManufacturerCode)
            : base(buffer)
        {
            this.bNewDevice = false;
            deviceId = ImportDll.GetDeviceIdent(buffer);
            this.checkManufacturerCode = checkManufacturerCode;
            // Stays true unless handlePackage rejects the manufacturer code.
            this.registerOk = true;
        }


        protected void updateFirmwareVersion()
        {
            int version = ImportDll.GetFirmwareVersion(buffer);
            // Only a changed version is stored, so repeated registers add no SQL.
            if (version != currentDevice.nv)
            {
                currentDevice.nv = version;
                dataBaseCommandList.Add(string.Format("update device set nv={0} where di={1}", version, currentDevice.di));
            }
        }
        protected virtual void addNewDevice(DEVICE_CONFIGURATION config)
        {
            // Set before the insert, so it is true even if the insert or the re-read fails.
            bNewDevice = true;
            // The name defaults to 控制器 plus the hex id, so id 255 gives 控制器FF. Single quotes in
            // the name are doubled for the SQL literal.
            string cmd = string.Format("insert into device" +
                "(did,dt,dnm,onl,ip,gateway,mask,addtime) " +
                "values({0},{1},'{2}',1,'{3}','{4}','{5}',{6})",
                deviceId, (int)this.deviceType, (string.IsNullOrWhiteSpace(config.DeviceName) ?
                 "控制器" + deviceId.ToString("X") : config.DeviceName).Replace("'", "''"), config.MyPAddr.getIPAddress(),
                 config.GatePAddr.getIPAddress(),
                config.SubNetMask.getIPAddress(), CommonHandler.DateTimeTolong(DateTime.Now));
            if (localDataBase.localRequestOk(cmd, null))
            {
                cmd = string.Format("SELECT * from device left join CABIN_DEV on DEVICE.DI=CABIN_DEV.di left join ACCESS_DEV on ACCESS_DEV.DI=DEVICE.DI where did={0}", deviceId);
                DataTable result = localDataBase.localRequestDataTable(cmd, null);
                // A device object is built only when the re-read finds exactly one row. Otherwise
                // currentDevice stays null, and no register reply or time sync follows.
                if (result != null && result.Rows.Count == 1)
                {
                    currentDevice = DeviceFactory.CreateDeviceBase(result.Rows[0]);
                    if (currentDevice != null && config.ServerPort != 0)
                        currentDevice.dev = config;
                }
            }
        }


        /// <summary>
        /// 设备接入处理流程包含 查询设备信息，事件发送，发送改变时间发送
        /// </summary>
        private void doOnline()
        {
            // bRegistered guards this block, so registration, the firmware update and the online
            // event happen only while the device is not registered.
            if (currentDevice != null && !currentDevice.bRegistered)
            {
                currentDevice.Register();
                this.updateFirmwareVersion();
                generateOnlineEvent();
            }
        }
        /// <summary>
        /// 是否检查厂商,可配置的
        /// </summary>
        protected virtual bool validManufacturer
        {
            get
            {
                return false;
            }
        }
        protected override void handlePackage()
        {
            var config = ReadingDllStruct.readDeviceConfigration(buffer);

            #region 检查设备的厂商，不属于不处理

            // The check runs only when a server code is set and this device type enables it.
            if (ServerInfo.Instance.code > 0 && validManufacturer)
            {
                if (!checkManufacturerCode)
                {
                    this.registerOk = false;
                    Logger.Error(string.Format("{0}:设备不包含厂商代码！", config.MyPAddr.getIPAddress()));

                    // Returning leaves sendBackLength at 0, so startHandbuffer still sends the
                    // standard echo, but no register reply is sent.
                    return;
                }
                // The code is read as four bytes at offset 86 in machine byte order; a buffer
                // shorter than 90 bytes makes BitConverter throw.
                if (BitConverter.ToUInt32(buffer, 86) != ServerInfo.Instance.code)
                {
                    this.registerOk = false;
                    Logger.Error(string.Format("{0}:厂商代码错误！", config.MyPAddr.getIPAddress()));
                    return;
                }
            }
            #endregion

            #region 处理设备中查询信息过来


            if (this.currentDevice == null)
            {
                addNewDevice(config);
                doOnline();
            }
            else
            {
                // A pending ChangeDeviceSettingsRequest is answered from the configuration the
                // device reports.
                var request = this.currentDevice.getCurrentRequest(true) as ChangeDeviceSettingsRequest;
                if (request != null)
                {
                    if (request.handleReuqest(config))
                        generateEvent(GenerateEventType.UpdateDeviceSettingsOK);
                    else
                    {
                        // Besides the failure event, the region tree is refreshed after the row is
                        // rewritten.
                        generateEvent(GenerateEventType.UpdateDeviceSettingsFaild);
                        //恢复原先的设备设置
                        localDataBase.localRequestOk(config.getUpdateString(currentDevice.di), null);
                        handleRequestAction(new RefreshRegionTreeRequestFactory());
                    }
                    // The in-memory device takes the reported settings whether the change
                    // succeeded or failed.
                    updateController(config);
                }
                else
                {
                    if (config.ServerPort != 0)
                    {
                        currentDevice.dev = config;
                        // Only a difference causes the database write and the region-tree refresh.
                        if (!config.Equals(this.currentDevice))
                        {
                            updateController(config);
                            localDataBase.localRequestOk(config.getUpdateString(currentDevice.di), null);
                            handleRequestAction(new RefreshRegionTreeRequestFactory());
                        }
                    }
                    else
                        Logger.Debug("注册包无配置");

                    // doOnline is not called on the pending-request branch above.
                    doOnline();
                }
            }

            #endregion

            if (currentDevice != null)
            {
                // 4G access devices take the time sync through addRequestNotHandle, and other
                // devices through addRequest.
                if (currentDevice is FourGAccessDevice)
                {
                    (currentDevice as FourGAccessDevice).addRequestNotHandle(new SynTimeRequest(currentDevice));
                    
                }
                else
                    this.currentDevice.addRequest(new SynTimeRequest(currentDevice));

                // A length of 1 or more here stops startHandbuffer from also sending the echo.
                sendBackLength = ImportDll.SendDeviceRegisterCode(buffer);
            }

        }
        protected virtual void doTesting()
        {

        }
    }
}
