/*
 * Asks a device to verify its permission set. getSendDatas looks up the stored door by devSid and
 * door index, then sends that door's permission CRC as the body. When the CRC is missing or zero,
 * it sends four zero bytes instead. It needs devSid and a tunnelIndex of 1 or more, which both
 * constructors try to fill in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZenteRia.NewAccess.Constant;
using SysaniaCommon;
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Service;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.Model;

namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// 发送一个校验权限请求
    /// </summary>
    public class SendVeriyPriPackage : SendTunnelPackage
    {
        public SendVeriyPriPackage(string devSid,int srcTunneId,int tunnelIndex, long emt)
            : base(srcTunneId, emt)
        {
            //已经不需要 状态信息
            this.devSid = devSid;
            this.tunnelIndex = tunnelIndex;
        }
        /// <summary>
        /// "tunnelID" is parsed twice: int.Parse for the base call throws on bad input, so the
        /// later TryParse always succeeds.
        /// </summary>
        public SendVeriyPriPackage(InputNonSqlMessage message, long emt)
            : base(int.Parse(message.Parms["tunnelID"].ToString()), emt)
        {
            this.message = message;
            if (message.Parms.ContainsKey("tunnelID"))
                int.TryParse(message.Parms["tunnelID"].ToString(), out tunnelId);
            if (message.Parms.ContainsKey("devSid"))
                this.devSid = message.Parms["devSid"].ToString();
            // A non-numeric tunnelIndex makes TryParse write 0, which later makes getSendDatas
            // return null.
            if (message.Parms.ContainsKey("tunnelIndex"))
                int.TryParse(message.Parms["tunnelIndex"].ToString(), out tunnelIndex);
        }

        public InputNonSqlMessage message
        {
            get;
            set;
        }

        public override List<byte[]> getSendDatas()
        {
            byte[] temp = null;
            // Without a devSid or a door index of 1 or more, nothing is sent and null is returned;
            // devSid must parse as an int or the next line throws.
            if (string.IsNullOrWhiteSpace(devSid) || tunnelIndex < 1)
                return null;
            // The door index is cast to a byte, so 257 would look up door 1.
            AccessTunnel tunnel = AccessTunnelService.Instance.getTunelByIdAndTunnelId(int.Parse(devSid), (byte)tunnelIndex);
            if (tunnel != null && tunnel.priCrc > 0)
            {
                //中级以下的控制器没有权限
                temp = BitConverter.GetBytes(tunnel.priCrc);
                datas.Add(temp);
            }
            // The zero filler is added only when datas is still empty, so entries left from an
            // earlier call suppress it.
            if (datas.Count < 1)
            {
                //读权限 使用空包 目的：方便重写及维持权限灯标志位 
                datas.Add(new byte[4]);
            }

            return base.getSendDatas();
        }

        public override string packageName
        {
            get { return "校验设备权限"; }
        }

        public override PackageType packType
        {
            get { return PackageType.What_Veriy_Pri; }
        }
    }
}
