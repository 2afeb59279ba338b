/*
 * Sends five password and backup-password pairs from the device's ACCESS_PWD row with pt 0, then
 * checks the echoed list against that row. SendRequest passes the values in the order ps1, bp1
 * through ps5, bp5. doUpdateCardPassword reads the same row again and compares each column with
 * the reply entry at the matching position.
 */
using SysaniaCommon;
using ZenteRia.Config;
using System.Collections.Generic;
using System.Linq;

namespace MidaNo.Request
{
    /// <summary>
    /// Sends the pt 0 password row, the same row UpdatePasswordRequest uses for lane type 1.
    /// </summary>
    public class UpdateCardPasswordRequest : AccessDeviceRequestBase
    {//发送
        public UpdateCardPasswordRequest(DeviceBase device)
            : base(device)
        {
            NeedAnswerRequest = true;
        }

        public override string RequestName
        {
            get
            {
                return "更新读卡器密码";
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            // When no row matches, nothing is sent and sendBackLength is returned as it was before
            // the call.
            var dt = localDataBase.localRequestDataTable(string.Format("select * from ACCESS_PWD where pt=0  and di={0}", controller.di));
            if (dt != null && dt.Rows.Count > 0)
            {
                sendBackLength = ImportDll.SendDevicePassword(buffer,
                    dt.Rows[0]["ps1"].ToString(), dt.Rows[0]["bp1"].ToString(), dt.Rows[0]["ps2"].ToString(), dt.Rows[0]["bp2"].ToString(), dt.Rows[0]["ps3"].ToString(),
                    dt.Rows[0]["bp3"].ToString(), dt.Rows[0]["ps4"].ToString(), dt.Rows[0]["bp4"].ToString(), dt.Rows[0]["ps5"].ToString(), dt.Rows[0]["bp5"].ToString());
            }
            return sendBackLength;
        }

        /// <summary>
        /// The reply list interleaves ps and bp values and must hold at least 10 entries.
        /// </summary>
        public bool doUpdateCardPassword(List<string> pswlist)//解析
        {
            // Stays false if the row is missing or any single value differs.
            bool ret = false;
            var dt = localDataBase.localRequestDataTable(string.Format("select * from access_pwd where pt=0 and di={0}", controller.di));
            // Example: pswlist[4] must equal ps3 and pswlist[5] must equal bp3. Values are
            // compared as exact strings, so case and spacing matter.
            if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["ps1"].ToString() == pswlist[0] && dt.Rows[0]["ps2"].ToString() == pswlist[2] && dt.Rows[0]["ps3"].ToString() == pswlist[4] &&
                dt.Rows[0]["ps4"].ToString() == pswlist[6] && dt.Rows[0]["ps5"].ToString() == pswlist[8] && dt.Rows[0]["bp1"].ToString() == pswlist[1] && dt.Rows[0]["bp2"].ToString() == pswlist[3] &&
                dt.Rows[0]["bp3"].ToString() == pswlist[5] && dt.Rows[0]["bp4"].ToString() == pswlist[7] && dt.Rows[0]["bp5"].ToString() == pswlist[9])
            {
                ret = true;
            }
            return ret;
        }
    }
}
