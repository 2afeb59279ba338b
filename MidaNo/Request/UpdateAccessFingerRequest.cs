/*
 * Sends five lane slots from the device's access_dev row to a fingerprint controller and checks
 * the device's echo against that same row. SendRequest and doUpdateFingerTunnel both read the
 * first row and map each slot through toDeviceTunnel, so a reply confirms only when it equals what
 * was sent. On a match, the unmapped values update the device's reader cache.
 */
using SysaniaCommon;
using ZenteRia.Config;
using System.Linq;

namespace MidaNo.Request
{
    /// <summary>
    /// Pushes fingerprint slots, using fN where it is non-zero and falling back to icN otherwise.
    /// </summary>
    public class UpdateAccessFingerRequest : AccessDeviceRequestBase
    {//发送
        public UpdateAccessFingerRequest(DeviceBase device)
            : base(device)
        {
            NeedAnswerRequest = true;
        }

        public override string RequestName
        {
            get
            {
                return "更新指纹机通道";
            }
        }

        /// <summary>
        /// A finger value of "0" means the slot is unset, so the IC reader value is used instead.
        /// </summary>
        private byte getTunnel(System.Data.DataRow row, int index)
        {
            if (row[string.Format("f{0}", index)].ToString() != "0")
            {
                return byte.Parse(row[string.Format("f{0}", index)].ToString());
            }
            else
            {
                return byte.Parse(row[string.Format("ic{0}", index)].ToString());
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            // Stays 0 when the device has no access_dev row, so nothing is sent.
            int ret = 0;
            var dt = localDataBase.localRequestDataTable(string.Format("select * from access_dev where di={0} ", controller.di));
            if (dt != null && dt.Rows.Count > 0)
            {
                // Slots go out in order 1 to 5. A column that does not parse as a byte makes
                // byte.Parse throw before anything is sent.
                ret = ImportDll.SendFingerMoton(buffer, new byte[]{accessDev.toDeviceTunnel(getTunnel(dt.Rows[0],1)), accessDev.toDeviceTunnel(getTunnel(dt.Rows[0],2)),
                    accessDev.toDeviceTunnel(getTunnel(dt.Rows[0],3)), accessDev.toDeviceTunnel(getTunnel(dt.Rows[0],4)), accessDev.toDeviceTunnel(getTunnel(dt.Rows[0],5))});
            }

            return ret;
        }

        public bool doUpdateFingerTunnel(byte[] doors)//解析
        {
            bool ret = false;
            byte readerType = 0;

            var dt = localDataBase.localRequestDataTable(string.Format("select * from access_dev where di={0}", controller.di));
            if (dt != null && dt.Rows.Count > 0)
            {
                // Built with the same fallback as SendRequest, so the comparison matches what was
                // sent.
                byte[] onlineObstructs = new byte[] { getTunnel(dt.Rows[0], 1), getTunnel(dt.Rows[0], 2), getTunnel(dt.Rows[0], 3), getTunnel(dt.Rows[0], 4), getTunnel(dt.Rows[0], 5) };
                // A dc value that does not parse leaves readerType at 0 instead of failing.
                byte.TryParse(dt.Rows[0]["dc"].ToString(), out readerType);
                // doors must hold at least five entries. Each mapped slot must equal the echoed
                // byte at the same index.
                if (accessDev.toDeviceTunnel(onlineObstructs[0]) == doors[0] && accessDev.toDeviceTunnel(onlineObstructs[1]) == doors[1] && accessDev.toDeviceTunnel(onlineObstructs[2]) == doors[2] && accessDev.toDeviceTunnel(onlineObstructs[3]) == doors[3] && accessDev.toDeviceTunnel(onlineObstructs[4]) == doors[4])
                {
                    // The third argument is true here and false in UpdateAccessReaderRequest,
                    // which otherwise makes the same call.
                    accessDev.updateReader(onlineObstructs, readerType,true);
                    ret = true;
                }
            }
            return ret;
        }
    }
}
