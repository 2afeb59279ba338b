/*
 * For the cameras table, RequestFactoryManagement builds this handle with the kind parsed from the
 * statement. Each getRequestFactory call then wraps the message in a new factory for that kind.
 */
using MidaNo.Message;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    /// <summary>
    /// Maps insert, update and delete on the cameras table to the matching factories.
    /// </summary>
    public class CameraRequestFactoryHandle : RequestFactoryHandleBase
    {
        public CameraRequestFactoryHandle(SqlType type) : base(type) { }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {
                case SqlType.Insert:
                    return new CameraInsertRequestFactory(message);
                case SqlType.Update:
                    return new CameraUpdateRequestFactory(message);
                case SqlType.Delete:
                    return new CameraDeleteRequestFactory(message);
            }
            // Any other kind, such as None, gives null.
            return null;
        }
    }
}
