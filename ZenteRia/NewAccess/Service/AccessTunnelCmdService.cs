using System.Collections.Generic;
using NormeTec;

namespace ZenteRia.NewAccess.Service
{
    /// <summary>Commands a client put in TUNNEL_CMD, answered by the controller.</summary>
    public class AccessTunnelCmdService
    {
        public static readonly AccessTunnelCmdService Instance = new AccessTunnelCmdService();

        private AccessTunnelCmdService()
        {
        }

        /// <summary>Records the ack of the pending (ACK 254/255) commands of the tunnel that the reply type answers.</summary>
        public bool updateTunnelCmdAck(int di, int tunnelId, byte type, int ack)
        {
            return DataBaseRequestHandleCenter.Instance.localRequestOk(
                "update TUNNEL_CMD set ACK=@ack where DI=@di and TUNNEL_ID=@tunnelId and CMD_TYPE=@cmdType and ACK>=254",
                new Dictionary<string, object> { { "@ack", ack }, { "@di", di }, { "@tunnelId", tunnelId }, { "@cmdType", type & 0x7F } });
        }
    }
}
