/*
 * Updates a fingerprint device's passwords. It reads the device's ACCESS_PWD row with pt=1 and
 * sends its five ps/bp pairs through the native SendFingerPassword. doUpdateFingerPassword reads
 * the same row again and checks a returned list against it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace MidaNo.Request
{
    /// <summary>
    /// 更新指纹机密码
    /// </summary>
    public class UpdateFingerPasswordRequest : AccessDeviceRequestBase
    {
        public UpdateFingerPasswordRequest(DeviceBase device)
            : base(device)
        {
            NeedAnswerRequest = true;
        }

        #region ControllerRequestBase 成员

        public override string RequestName
        {
            get { return "更新指纹机密码"; }
        }

        public override int SendRequest(byte[] buffer)
        {
            // Only the first matching row is used; with no row, nothing is encoded and the
            // previous sendBackLength is returned.
            string commandStr = string.Format("select * from ACCESS_PWD where pt=1 and di={0}", controller.di);
            DataTable dt = localDataBase.localRequestDataTable(commandStr,null);
            if (dt != null && dt.Rows.Count > 0)
            {
                sendBackLength = ImportDll.SendFingerPassword(buffer,
                     dt.Rows[0]["ps1"].ToString(), dt.Rows[0]["bp1"].ToString(), dt.Rows[0]["ps2"].ToString(), dt.Rows[0]["bp2"].ToString(), dt.Rows[0]["ps3"].ToString(), dt.Rows[0]["bp3"].ToString(), dt.Rows[0]["ps4"].ToString(), dt.Rows[0]["bp4"].ToString(), dt.Rows[0]["ps5"].ToString(), dt.Rows[0]["bp5"].ToString());
            }
            return sendBackLength;
        }


        public bool doUpdateFingerPassword(List<string> pswlist)
        {
            bool result = false;
            string commandStr = string.Format("select * from access_pwd where pt=1 and di={0}", controller.di);
            DataTable dt = localDataBase.localRequestDataTable(commandStr,null);
            if (dt != null && dt.Rows.Count > 0)
            {
                // pswlist is interleaved: even indexes hold ps1 to ps5 at 0, 2, 4, 6 and 8, and
                // odd indexes hold bp1 to bp5 at 1, 3, 5, 7 and 9. Because && short-circuits, a
                // list with fewer than ten entries throws only once the earlier comparisons match
                // and a missing index is reached.
                if (dt.Rows[0]["ps1"].ToString() == pswlist[0] && dt.Rows[0]["ps2"].ToString() == pswlist[2] && dt.Rows[0]["ps3"].ToString() == pswlist[4]
                    && dt.Rows[0]["ps4"].ToString() == pswlist[6] && dt.Rows[0]["ps5"].ToString() == pswlist[8]
                    && dt.Rows[0]["bp1"].ToString() == pswlist[1] && dt.Rows[0]["bp2"].ToString() == pswlist[3] && dt.Rows[0]["bp3"].ToString() == pswlist[5]
                    && dt.Rows[0]["bp4"].ToString() == pswlist[7] && dt.Rows[0]["bp5"].ToString() == pswlist[9])
                {
                    result = true;
                }
            }
            return result;
        }


        #endregion
    }
}
