/*
 * Picks the factory for an access-tunnel SQL message from the SqlType fixed when the handle is
 * built. A delete gets an AccessTunnelDeleteRequestFactory that holds the message, so callers must
 * be ready for null on any other type.
 */
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.RequestFactory;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.AccessTunnelOP
{
    public class AccessTunnelFactoryHandle : RequestFactoryHandleBase
    {
        public AccessTunnelFactoryHandle(SqlType type) : base(type)
        {
        }

        /// <summary>
        /// Only deletes are handled. Any other SqlType is logged and yields null.
        /// </summary>
        public override ZenteRia.Model.RequestFactory.RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            if (this.type == SqlType.Delete)
            {
                // The handle's own type is passed on, so this factory always receives Delete.
                return new AccessTunnelDeleteRequestFactory(message, this.type);
            }

            SysaniaCommon.Logger.Debug(string.Format("未处理的通道工厂 SqlType ：{0} 操作请求", this.type));

            return null;
        }
    }
}
