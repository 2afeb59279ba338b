/*
 * Sets one tunnel's IP intercom settings on the device. The tunnel number is given 1-based and
 * stored 0-based in the IPCamera struct. A deleted request sends that struct with only the tunnel
 * set. Otherwise the cameras row whose ip column equals the tunnel number supplies mode from unm
 * and timeout from psw. doUpdate compares a read-back struct with combo.
 */
using System;
using System.Linq;
using System.Data;

namespace MidaNo.Request
{
    /// <summary>
    /// 设置IP对讲门口机信息
    /// </summary>
    public class SendIPCameraRequest : AccessDeviceRequestBase
    {
        IPCamera combo;
        /// <summary>
        /// Tunnel 1 becomes index 0 in the struct, while the property keeps the 1-based number for
        /// the name and the query.
        /// </summary>
        public SendIPCameraRequest(DeviceBase device,int tunnel) : base(device) { combo = new IPCamera();combo.tunnel =(byte) (tunnel - 1);this.tunnel = tunnel; }
        public bool deleted { get; set; }
        public int tunnel { get; set; }
        public override string RequestName
        {
            get
            {
                return string.Format("设置IP对讲信息:通道{0}",tunnel);
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            if (deleted)
            {
                return ImportDll.SetIpCamera(buffer, combo);
            }
            int result = 0;
            DataTable dtCamera = localDataBase.localRequestDataTable(string.Format("select * from  cameras where di={0} and ip='{1}'", accessDev.di, tunnel), null);
            if (dtCamera != null && dtCamera.Rows.Count > 0)
            {
                combo.mode = byte.Parse(dtCamera.Rows[0]["unm"].ToString());
                combo.timeout = byte.Parse(dtCamera.Rows[0]["psw"].ToString());
                // The enable byte is set to 0xa5 only on this path; a deleted send leaves it at
                // its default.
                combo.enable = (byte)0xa5;
                result = ImportDll.SetIpCamera(buffer, combo);
            }
            // Zero when no cameras row matches.
            return result;
        }
        public bool doUpdate(IPCamera info)
        {
            return info.Equals(combo);
        }
    }
}
