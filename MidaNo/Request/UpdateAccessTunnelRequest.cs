/*
 * Sends one tunnel type's settings, read from the device's access_dev row, through
 * SetDeviceTunnel. doUpdateCardTunnel checks the device's echo, and on a match passes the stored
 * values to the device's updateReader. Column names are the letter from getTunnelDBLetter plus an
 * index from 1 to 5. getByte can override a stored value where the matching icN column is "1".
 */
using SysaniaCommon;
using ZenteRia.Config;
using System.Linq;

namespace MidaNo.Request
{
    public class UpdateAccessTunnelRequest : FourGAccessDeviceRequestBase
    {//发送
        private TunnelType tunnelType;
        /// <summary>
        /// Column prefix for this tunnel type, fixed in the constructor. fourGAccessDev must be
        /// non-null at construction, or the constructor throws.
        /// </summary>
        private string dbTunne;
        public UpdateAccessTunnelRequest(DeviceBase device, TunnelType tunnelType)
            : base(device)
        {
            NeedAnswerRequest = true;
            this.tunnelType = tunnelType;
            dbTunne = fourGAccessDev.getTunnelDBLetter(tunnelType);
        }

        public override string RequestName
        {
            get
            {
                return string.Format("四代更新{0}", EnumToString.GetName(tunnelType));
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            int ret = 0;
            var dt = localDataBase.localRequestDataTable(string.Format("select * from access_dev where di={0} ", controller.di));
            if (dt != null && dt.Rows.Count > 0)
            {
                // JLM sends its four stored values as they are, with a trailing 0. Other types
                // pass five values through getByte and then toDeviceTunnel.
                if (tunnelType == TunnelType.JLM)
                {
                    ret = ImportDll.SetDeviceTunnel(buffer, (byte)tunnelType, new byte[] { byte.Parse(dt.Rows[0][dbTunne + "1"].ToString()), byte.Parse(dt.Rows[0][dbTunne + "2"].ToString()),
                        byte.Parse(dt.Rows[0][dbTunne + "3"].ToString()), byte.Parse(dt.Rows[0][dbTunne + "4"].ToString()), 0});
                }
                else
                {
                    ret = ImportDll.SetDeviceTunnel(buffer, (byte)tunnelType, new byte[]{accessDev.toDeviceTunnel(getByte(dt.Rows[0],1)), accessDev.toDeviceTunnel(getByte(dt.Rows[0],2)), accessDev.toDeviceTunnel(getByte(dt.Rows[0],3)), accessDev.toDeviceTunnel(getByte(dt.Rows[0],4)),
                   tunnelType== TunnelType.JLM?(byte)0:accessDev.toDeviceTunnel(getByte(dt.Rows[0],5)) });
                }

            }

            return ret;
        }

        /// <summary>
        /// Where icN is "1", IC tunnel forces 0 and finger tunnel forces 1. In every other case the
        /// stored prefixN value is parsed. For example, ic2="1" with FingerTunnel gives 1 for door
        /// 2, whatever its own column holds.
        /// </summary>
        private byte getByte(System.Data.DataRow row, int index)
        {
            if (row[string.Format("ic{0}", index)].ToString() == "1")
            {
                if (tunnelType == TunnelType.ICTunnel)
                {
                    return 0;
                }
                else if (tunnelType == TunnelType.FingerTunnel)
                {
                    return 1;
                }
            }
            return byte.Parse(row[dbTunne + index].ToString());
        }
        /// <summary>
        /// A reply for a different tunnel type is rejected at once, without reading the database.
        /// </summary>
        public bool doUpdateCardTunnel(byte[] doors, TunnelType type)//解析
        {
            if (type != tunnelType)
            {
                return false;
            }
            bool ret = false;
            byte readerType = 0;

            var dt = localDataBase.localRequestDataTable(string.Format("select * from access_dev where di={0}", controller.di));
            if (dt != null && dt.Rows.Count > 0)
            {
                // The expected values are rebuilt as SendRequest built them, but without the
                // toDeviceTunnel step. Slot 5 is fixed to 0 for JLM.
                byte[] onlineObstructs = new byte[] { getByte(dt.Rows[0], 1), getByte(dt.Rows[0], 2), getByte(dt.Rows[0], 3), getByte(dt.Rows[0], 4), tunnelType == TunnelType.JLM ? (byte)0 : getByte(dt.Rows[0], 5) };
                // A missing or non-numeric dc leaves readerType at 0 instead of throwing.
                byte.TryParse(dt.Rows[0]["dc"].ToString(), out readerType);
                if (tunnelType == TunnelType.JLM)
                {
                    if (onlineObstructs[0] == doors[0] && onlineObstructs[1] == doors[1] && onlineObstructs[2] == doors[2] && onlineObstructs[3] == doors[3] && onlineObstructs[4] == doors[4])
                    {
                        fourGAccessDev.updateReader(onlineObstructs, readerType, tunnelType);
                        ret = true;
                    }
                }
                else
                {
                    // All five converted bytes must match the reply. updateReader then receives
                    // the unconverted stored values.
                    if (accessDev.toDeviceTunnel(onlineObstructs[0]) == doors[0] && accessDev.toDeviceTunnel(onlineObstructs[1]) == doors[1] && accessDev.toDeviceTunnel(onlineObstructs[2]) == doors[2] && accessDev.toDeviceTunnel(onlineObstructs[3]) == doors[3] && accessDev.toDeviceTunnel(onlineObstructs[4]) == doors[4])
                    {
                        fourGAccessDev.updateReader(onlineObstructs, readerType, tunnelType);
                        ret = true;
                    }
                }
            }
            return ret;
        }
    }
}
