/*
 * Pushes a network configuration to one controller. The device row is read from the local database
 * and laid over the configuration that the native library parses out of the buffer. The edited
 * copy is written back into that unmanaged block so the library can encode it, and the same values
 * are then copied into the controller object. When the device answers, handleReuqest reads the
 * same row again and compares it with the configuration the device returned.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using SysaniaCommon;
using NormeTec;
using ZenteRia.Model;
namespace MidaNo.Request
{
    /// <summary>
    /// 改变设备设置的请求
    /// </summary>
    public class ChangeDeviceSettingsRequest : ControllerRequestBase
    {

        public ChangeDeviceSettingsRequest(DeviceBase device)
            : base(device)
        {
            NeedAnswerRequest = true;
        }

        #region ControllerRequestBase 成员

        public override string RequestName
        {
            get { return "更改配置"; }
        }

        /// <summary>
        /// A null row gives a default structure. An empty ip column, including DBNull, whose
        /// ToString is empty, only sets AutoPAddr to 1 and leaves the address fields at their
        /// defaults. Otherwise ip, mask and gateway must all parse, or IPAddress.Parse throws
        /// FormatException.
        /// </summary>
        protected DEVICE_CONFIGURATION getConfigFromDataTable(System.Data.DataRow row)
        {
            DEVICE_CONFIGURATION newConfig=new DEVICE_CONFIGURATION();
            if (row != null)
            {
                newConfig.DeviceName = row["dnm"].ToString();
                if (string.IsNullOrEmpty(row["ip"].ToString()))
                {
                    newConfig.AutoPAddr = 1;
                }
                else
                {
                    newConfig.MyPAddr = new in_addr(IPAddress.Parse(row["ip"].ToString()));
                    newConfig.SubNetMask = new in_addr(IPAddress.Parse(row["mask"].ToString()));
                    newConfig.GatePAddr = new in_addr(IPAddress.Parse(row["gateway"].ToString()));
                }
            }
            return newConfig;
        }

        public override int SendRequest(byte[] buffer)
        {
            // If no device row exists, nothing is encoded and the method returns sendBackLength
            // unchanged.
            string commandStr = string.Format(@"select * from device where di={0}", controller.di);
            DataTable dt =  localDataBase.localRequestDataTable(commandStr,null);
            if (dt != null && dt.Rows.Count > 0)
            {
                IntPtr netConfigPtr = ImportDll.ReadNetConfigration(buffer);
                // PtrToStructure returns a copy, so edits to temp affect the unmanaged block only
                // after StructureToPtr below.
                DEVICE_CONFIGURATION temp = (DEVICE_CONFIGURATION)Marshal.PtrToStructure(netConfigPtr, typeof(DEVICE_CONFIGURATION));
                DEVICE_CONFIGURATION dbConfiguration = getConfigFromDataTable(dt.Rows[0]);
                temp.DeviceName = dbConfiguration.DeviceName;
                temp.ServerPort = (ushort)ServerInfo.Instance.UdpPort;
                temp.ServerPAddr = new in_addr(IPAddress.Parse(ServerInfo.Instance.serverIp));
                // The last four characters of deviceIDString are read as hex; an ID ending in
                // "12AB" gives 0x12AB = 4779. An ID shorter than four characters, or one with
                // non-hex characters, throws.
                temp.MyHAddr = ushort.Parse(controller.deviceIDString.Substring(controller.deviceIDString.Length - 4, 4), System.Globalization.NumberStyles.HexNumber);
                // In the automatic case the addresses already parsed from the buffer are kept;
                // only the manual case takes address, mask and gateway from the database.
                if (dbConfiguration.AutoPAddr > 0)
                {
                    temp.AutoPAddr = 1;
                }
                else
                {
                    temp.AutoPAddr = 0;
                    temp.MyPAddr = dbConfiguration.MyPAddr;
                    temp.SubNetMask = dbConfiguration.SubNetMask;
                    temp.GatePAddr = dbConfiguration.GatePAddr;
                }
                // This must happen before SendNetConfigration, which reads the unmanaged block
                // rather than temp.
                Marshal.StructureToPtr(temp, netConfigPtr, true);

                sendBackLength = ImportDll.SendNetConfigration(buffer);


                // Runs after encoding and uses temp, so with AutoPAddr set the controller takes
                // the addresses that came from the buffer.
                updateController(temp);
                controller.dev = temp;
            }
            return sendBackLength;
        }

        private void updateController(DEVICE_CONFIGURATION config)
        {
            controller.deviceName = config.DeviceName;
            controller.ip = config.MyPAddr.getIPAddress();
            controller.mask = config.SubNetMask.getIPAddress();
            controller.gateway = config.GatePAddr.getIPAddress();
        }




        /// <summary>
        /// 处理修改结构体信息完成的消息
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public bool handleReuqest(DEVICE_CONFIGURATION config)
        {

            bool bOk = false;
            string commandStr = string.Format(@"select * from device where di={0}", controller.di);
            DataTable dt = localDataBase.localRequestDataTable(commandStr,null);
            if (dt != null && dt.Rows.Count > 0)
            {
                // Returns true when the configuration built from the database row equals the
                // returned one; with no row the result stays false.
                if (getConfigFromDataTable(dt.Rows[0]).Equals(config))
                {
                    bOk = true;
                }
                else if (string.IsNullOrWhiteSpace(config.DeviceName))
                {
                    //如果设备名称设置为空则认为配置错误
                    bOk = true;
                }
            }
            return bOk;
        }

        #endregion
    }
}
