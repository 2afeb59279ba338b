/*
 * Handler for tunnel_cmd changes. Built with one SQL type, it returns a
 * TunnelCmdInsertRequestFactory only for Insert and null otherwise, so updates and deletes send
 * nothing.
 */
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelCmd
{
    class TunnelCmdRequestFactoryHandle : RequestFactoryHandleBase
    {

        public TunnelCmdRequestFactoryHandle(SqlType type) : base(type)
        {

        }

        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            if (this.type == SqlType.Insert)
            {
                return new TunnelCmdInsertRequestFactory(message, type);
            }
            else
                return null;
        }
    }
}
