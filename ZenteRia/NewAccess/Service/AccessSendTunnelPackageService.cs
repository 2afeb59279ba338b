/*
 * Keeps ACCESS_SEND_TUNNEL_PACKAGE, a log of commands per tunnel, through one shared instance:
 * rows are added in batches, removed per tunnel, or removed all at once.
 */
using System.Collections.Generic;
using NormeTec;
using ZenteRia.NewAccess.Model;

namespace ZenteRia.NewAccess.Service
{
    /// <summary>Log of commands still to reach a tunnel (ACCESS_SEND_TUNNEL_PACKAGE).</summary>
    public class AccessSendTunnelPackageService
    {
        public static readonly AccessSendTunnelPackageService Instance = new AccessSendTunnelPackageService();

        private AccessSendTunnelPackageService()
        {
        }

        public bool addAccessSendTunnelPackageInfo(List<AccessSendTunnelPackageInfo> list)
        {
            // Each item is inserted by its own call, and &= keeps the loop going after a failure,
            // so ok ends false if any insert failed while the rest still run; an empty list
            // returns true.
            bool ok = true;
            // Each item's TUNNEL_DI fills the TUNNEL_ID column.
            foreach (var item in list)
                ok &= DataBaseRequestHandleCenter.Instance.localRequestOk("insert into ACCESS_SEND_TUNNEL_PACKAGE(TUNNEL_ID,CMD) values(@tunnelId,@cmd)",
                    new Dictionary<string, object> { { "@tunnelId", item.TUNNEL_DI }, { "@cmd", item.CMD } });
            return ok;
        }

        public bool delAccessSendTunnelPackageInfoByTunnelID(int tunnelId)
        {
            return DataBaseRequestHandleCenter.Instance.localRequestOk("delete from ACCESS_SEND_TUNNEL_PACKAGE where TUNNEL_ID=@tunnelId",
                new Dictionary<string, object> { { "@tunnelId", tunnelId } });
        }

        public bool clearAccessSendTunnelPackage()
        {
            return DataBaseRequestHandleCenter.Instance.localRequestOk("delete from ACCESS_SEND_TUNNEL_PACKAGE");
        }
    }
}
