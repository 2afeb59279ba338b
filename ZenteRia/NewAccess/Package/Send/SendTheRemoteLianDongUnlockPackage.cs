/*
 * Sends a linked remote unlock for one device tunnel as a What_LianDongUnLock package. The body is
 * one byte holding the tunnel index. Apart from taking etm from message.getEmt() and not reading
 * SourceData, setup matches SendCmd. A reply for a positive etm updates the TUNNEL_CMD row.
 */
using SysaniaCommon;
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Package.Send;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// 远程联动开门==== 请求方式
    /// </summary>
    public class SendTheRemoteLianDongUnlockPackage : SendTunnelPackage
    {
        /// <summary>
        /// tunnelID is required, and tunnelIndex defaults to 0. etm comes from the message, not a
        /// separate argument.
        /// </summary>
        public SendTheRemoteLianDongUnlockPackage(InputNonSqlMessage message)
            : base(int.Parse((message.Parms)["tunnelID"].ToString()),
                        message.Parms.ContainsKey("tunnelIndex") ?
                            int.Parse((message.Parms)["tunnelIndex"].ToString()) : 0
                        , message.getEmt())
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
        }
        public override List<byte[]> getSendDatas()
        {
            //填写通道号
            byte[] temp = new byte[1];
            // Only the low byte of tunnelIndex is sent.
            temp[0] = (byte)tunnelIndex;
            datas.Add(temp);
            return base.getSendDatas();
        }

        public override string packageName
        {
            get { return "新门禁 联动 远程开门"; }
        }
        /// <summary>
        /// This runs only for a positive etm, and it writes the ack value's integer code to the
        /// TUNNEL_CMD row with that etm.
        /// </summary>
        public override void updateCmdAckTypeByEtm(AckType ack, long etm)
        {
            //通讯成功
            if (etm > 0)
            {
                string sql = string.Format("update TUNNEL_CMD set ACK = {0} where etm={1}", ((int)ack), etm);
                NormeTec.DataBaseRequestHandleCenter.Instance.localRequestOk(sql, null);
            }
        }

        public override PackageType packType
        {
            get { return PackageType.What_LianDongUnLock; }
        }
    }
}
