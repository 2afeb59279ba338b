/*
 * Made by RequestFactoryManagement for the ncards table. The kind stored by the base constructor
 * is checked on each call, and insert or delete statements give null rather than a factory.
 */
using MidaNo.Message;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    /// <summary>
    /// Only updates of ncards are handled.
    /// </summary>
    public class NCardsRequestFactoryHandle : RequestFactoryHandleBase
    {
        public NCardsRequestFactoryHandle(SqlType type) : base(type) { }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {
                case SqlType.Update:
                    return new NCardsUpdateRequestFactory(message);
            }
            return null;
        }
    }
}
