/*
 * Sends five card-reader slots, read as bytes from columns r1 to r5 of the device's access_dev
 * row, then checks the device's echo against the same row. SendRequest maps each value with
 * toDeviceTunnel before sending, and doUpdateCardTunnel repeats that mapping for the comparison.
 * The device's reader cache is updated only when all five match.
 */
using SysaniaCommon;
using ZenteRia.Config;
using System.Linq;

namespace MidaNo.Request
{
    /// <summary>
    /// Pushes reader slots r1 to r5 (mapped with toDeviceTunnel) and confirms a reply by comparing
    /// the mapped values.
    /// </summary>
    public class UpdateAccessReaderRequest : AccessDeviceRequestBase
    {//发送
        public UpdateAccessReaderRequest(DeviceBase device)
            : base(device)
        {
            NeedAnswerRequest = true;
        }

        public override string RequestName
        {
            get
            {
                return "更新读卡器通道";
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            // Stays 0 when the device has no row, so no frame is built.
            int ret = 0;
            var dt = localDataBase.localRequestDataTable(string.Format("select * from access_dev where di={0} ", controller.di));
            if (dt != null && dt.Rows.Count > 0)
            {
                // Any of r1 to r5 that is not a number from 0 to 255 makes byte.Parse throw before
                // the send.
                ret = ImportDll.SendReaderMoton(buffer, new byte[]{accessDev.toDeviceTunnel(byte.Parse(dt.Rows[0]["r1"].ToString())), accessDev.toDeviceTunnel(byte.Parse(dt.Rows[0]["r2"].ToString())),
                    accessDev.toDeviceTunnel(byte.Parse(dt.Rows[0]["r3"].ToString())), accessDev.toDeviceTunnel(byte.Parse(dt.Rows[0]["r4"].ToString())), accessDev.toDeviceTunnel(byte.Parse(dt.Rows[0]["r5"].ToString()))});
            }

            return ret;
        }

        public bool doUpdateCardTunnel(byte[] doors)//解析
        {
            bool ret = false;
            byte readerType = 0;

            var dt = localDataBase.localRequestDataTable(string.Format("select * from access_dev where di={0}", controller.di));
            if (dt != null && dt.Rows.Count > 0)
            {
                // The cache is updated with the raw database values, not the mapped ones.
                byte[] onlineObstructs = new byte[] { byte.Parse(dt.Rows[0]["r1"].ToString()), byte.Parse(dt.Rows[0]["r2"].ToString()), byte.Parse(dt.Rows[0]["r3"].ToString()), byte.Parse(dt.Rows[0]["r4"].ToString()), byte.Parse(dt.Rows[0]["r5"].ToString()) };
                // An unparsable dc leaves readerType at 0.
                byte.TryParse(dt.Rows[0]["dc"].ToString(), out readerType);
                if (accessDev.toDeviceTunnel(onlineObstructs[0]) == doors[0] && accessDev.toDeviceTunnel(onlineObstructs[1]) == doors[1] && accessDev.toDeviceTunnel(onlineObstructs[2]) == doors[2] && accessDev.toDeviceTunnel(onlineObstructs[3]) == doors[3] && accessDev.toDeviceTunnel(onlineObstructs[4]) == doors[4])
                {
                    // false here marks a card-reader update; UpdateAccessFingerRequest passes true
                    // to the same call.
                    accessDev.updateReader(onlineObstructs, readerType, false);
                    ret = true;
                }
            }
            return ret;
        }
    }
}
