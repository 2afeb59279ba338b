/*
 * Points a device at a new server without awaiting an answer. The current network configuration is
 * read out of the received buffer through native code. The device name and addressing from the
 * stored device row, plus the given IP and port, are overlaid on it. The struct is then written
 * back into native memory and SendNetConfigration encodes it.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Net;
using ZenteRia.Config;

namespace MidaNo.Request
{
    public class RedirectServerRequest : ChangeDeviceSettingsRequest
    {
        private string ServerIP;
        int serverPort;
        public RedirectServerRequest(DeviceBase device, string ip, int port)
            : base(device)
        {
            NeedAnswerRequest = false;
            serverPort = port;
            ServerIP = ip;
        }

        public override int SendRequest(byte[] buffer)
        {
            // Without a device row nothing is encoded, and the inherited sendBackLength is
            // returned as it stands.
            var dt = localDataBase.localRequestDataTable(string.Format("select * from device where di={0}", controller.di));
            if (dt != null && dt.Rows.Count > 0)
            {
                // The struct edits reach native memory only through StructureToPtr below, which
                // runs before SendNetConfigration.
                IntPtr MacInfo1 = ImportDll.ReadNetConfigration(buffer);
                DEVICE_CONFIGURATION macInfo = (DEVICE_CONFIGURATION)Marshal.PtrToStructure(MacInfo1, typeof(DEVICE_CONFIGURATION));
                //根据数据库恢复参数
                DEVICE_CONFIGURATION newMacInfo = getConfigFromDataTable(dt.Rows[0]);
                macInfo.DeviceName = newMacInfo.DeviceName;
                macInfo.ServerPort = (ushort)serverPort;
                // IPAddress.Parse throws on a malformed ip string, so nothing is sent in that
                // case.
                macInfo.ServerPAddr = new in_addr(IPAddress.Parse(ServerIP));
                // MyHAddr takes the last four hex digits of the device ID. An ID ending in 0A1F
                // gives 0x0A1F (2591), and an ID shorter than four characters throws.
                macInfo.MyHAddr =ushort.Parse( controller.deviceIDString.Substring(controller.deviceIDString.Length-4,4),System.Globalization.NumberStyles.HexNumber);
                // A positive stored AutoPAddr keeps automatic addressing. Otherwise the stored IP,
                // subnet mask and gateway are copied in.
                if (newMacInfo.AutoPAddr > 0)
                {
                    macInfo.AutoPAddr = 1;
                }
                else
                {
                    macInfo.AutoPAddr = 0;
                    macInfo.MyPAddr = newMacInfo.MyPAddr;
                    macInfo.SubNetMask = newMacInfo.SubNetMask;
                    macInfo.GatePAddr = newMacInfo.GatePAddr;
                }

                Marshal.StructureToPtr(macInfo, MacInfo1, true);
                sendBackLength = ImportDll.SendNetConfigration(buffer);
            }
            return sendBackLength;
        }
    }
}
