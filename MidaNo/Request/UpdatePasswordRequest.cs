/*
 * Sends five password pairs, psN and bpN, for one tunnel type from the device's ACCESS_PWD row
 * through SetPassword. doUpdatePassword checks a device reply against the same row.
 */
using SysaniaCommon;
using ZenteRia.Config;
using System.Collections.Generic;
using System.Linq;

namespace MidaNo.Request
{
    public class UpdatePasswordRequest : AccessDeviceRequestBase
    {//发送
        TunnelType tunnelType = TunnelType.None;
        public UpdatePasswordRequest(DeviceBase device, TunnelType tunnel)
            : base(device)
        {
            NeedAnswerRequest = true;
            tunnelType = tunnel;
        }

        public override string RequestName
        {
            get
            {
                return string.Format("四代更新{0}密码", EnumToString.GetName(tunnelType));
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            // pt is stored as the tunnel type's numeric value minus one. For example, a type with
            // value 2 reads rows with pt=1.
            var dt = localDataBase.localRequestDataTable(string.Format("select * from ACCESS_PWD where pt={1} and di={0}", controller.di, (int)tunnelType - 1));
            if (dt != null && dt.Rows.Count > 0)
            {
                // Arguments alternate ps and bp for slots 1 to 5, in the same order that
                // doUpdatePassword expects in the reply list.
                sendBackLength = ImportDll.SetPassword(buffer, (byte)tunnelType,
                    dt.Rows[0]["ps1"].ToString(), dt.Rows[0]["bp1"].ToString(), dt.Rows[0]["ps2"].ToString(), dt.Rows[0]["bp2"].ToString(), dt.Rows[0]["ps3"].ToString(),
                    dt.Rows[0]["bp3"].ToString(), dt.Rows[0]["ps4"].ToString(), dt.Rows[0]["bp4"].ToString(), dt.Rows[0]["ps5"].ToString(), dt.Rows[0]["bp5"].ToString());
            }
            // With no row, the inherited sendBackLength is returned unchanged.
            return sendBackLength;
        }

        /// <summary>
        /// pswlist is read as ps1, bp1, ps2, bp2 through bp5: even indexes hold ps values and odd
        /// indexes hold bp values. A list shorter than ten throws once a comparison reaches a
        /// missing index. A different tunnel type, or no stored row, returns false.
        /// </summary>
        public bool doUpdatePassword(List<string> pswlist, TunnelType type)//解析
        {
            if (tunnelType == type)
            {
                bool ret = false;
                var dt = localDataBase.localRequestDataTable(string.Format("select * from access_pwd where pt={1} and di={0}", controller.di, (int)tunnelType - 1));
                if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["ps1"].ToString() == pswlist[0] && dt.Rows[0]["ps2"].ToString() == pswlist[2] && dt.Rows[0]["ps3"].ToString() == pswlist[4] &&
                    dt.Rows[0]["ps4"].ToString() == pswlist[6] && dt.Rows[0]["ps5"].ToString() == pswlist[8] && dt.Rows[0]["bp1"].ToString() == pswlist[1] && dt.Rows[0]["bp2"].ToString() == pswlist[3] &&
                    dt.Rows[0]["bp3"].ToString() == pswlist[5] && dt.Rows[0]["bp4"].ToString() == pswlist[7] && dt.Rows[0]["bp5"].ToString() == pswlist[9])
                {
                    ret = true;
                }
                return ret;
            }
            return false;
        }
    }
}
