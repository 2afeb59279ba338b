/*
 * RequestFactoryManagement creates this handle for the employee table. A delete statement is
 * wrapped in EmployeeDeleteRequestFactory, which collects the device ids found in t_accesspri.
 */
using MidaNo.Message;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    /// <summary>
    /// Only deletes of employees trigger controller updates.
    /// </summary>
    public class EmployeeRequestFactoryHandle : RequestFactoryHandleBase
    {
        public EmployeeRequestFactoryHandle(SqlType type) : base(type) { }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {
                case SqlType.Delete:
                    return new EmployeeDeleteRequestFactory(message);
            }
            return null;
        }
    }
}
