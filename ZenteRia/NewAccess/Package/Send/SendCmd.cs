/*
 * Sends a single tunnel command whose packet type comes from a caller-supplied byte or from a hex
 * string in the message. The body is one byte holding the device tunnel index. After a reply, the
 * command's row in TUNNEL_CMD is updated by its etm.
 */
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Constant;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// 发送命令请求
    /// </summary>
    public class SendCmd : SendTunnelPackage
    {
        /// <summary>
        /// 命令类型
        /// </summary>
        PackageType cmd;
        public SendCmd(int tunnelId, byte cmd, long emt)
            : base(tunnelId, emt)
        {
            this.cmd = (PackageType)cmd;
        }
        public SendCmd(int tunnelId, int tunnelIndex, byte cmd, long emt)
            : base(tunnelId, tunnelIndex, emt)
        {
            this.cmd = (PackageType)cmd;
        }
        /// <summary>
        /// tunnelID is required. tunnelIndex defaults to 0 when it is absent.
        /// </summary>
        public SendCmd(InputNonSqlMessage message)
            : base(
                int.Parse((message.Parms)["tunnelID"].ToString()),
                       message.Parms.ContainsKey("tunnelIndex") ?
                           int.Parse((message.Parms)["tunnelIndex"].ToString()) : 0
                ,message.emt)
        {

            // Each optional setting is copied only when its key is present and its value is not
            // null.
            if (message.Parms.ContainsKey("devMode") &&
                    message.Parms["devMode"] != null)
            {
                //通讯模式
                this.communicationMode = int.Parse(message.Parms["devMode"].ToString());
            }

            if (message.Parms.ContainsKey("devSid") &&
                    message.Parms["devSid"] != null)
            {
                //usr
                this.devSid = message.Parms["devSid"].ToString();
            }

            if (message.Parms.ContainsKey("devDid") &&
                    message.Parms["devDid"] != null)
            {
                //uid
                this.devDid = message.Parms["devDid"].ToString();
            }

            // This path never sets cmd otherwise, so without a short SourceData the type stays the
            // enum's zero value. SourceData of up to 8 characters is read as hex, so "1A" gives
            // type 26.
            if (!string.IsNullOrWhiteSpace(message.SourceData) && message.SourceData.Length <= 8)
            {
                cmd = (PackageType)int.Parse(message.SourceData, System.Globalization.NumberStyles.AllowHexSpecifier);
            }
        }
        public override List<byte[]> getSendDatas()
        {
            //添加通道数据
            byte[] temp = new byte[1];
            // The cast keeps only the low byte, so tunnelIndex 2 sends 0x02.
            temp[0] = (byte)tunnelIndex;
            datas.Add(temp);
            return base.getSendDatas();
        }
        /// <summary>
        /// Acknowledgements are recorded only for commands with a positive etm. The ack value's
        /// integer code is written to the matching TUNNEL_CMD row.
        /// </summary>
        public override void updateCmdAckTypeByEtm(AckType ack, long etm)
        {
            //通讯成功
            if (etm > 0)
            {
                string sql = string.Format("update TUNNEL_CMD set ACK = {0} where etm={1}",((int)ack),etm);
                NormeTec.DataBaseRequestHandleCenter.Instance.localRequestOk(sql, null);
            }
        }
        public override string packageName
        {
            get { return "通道命令包"; }
        }

        public override PackageType packType
        {
            get { return cmd; }
        }
    }
}
