/*
 * Base for factories that answer a SQL message with packages to send to devices. The constructor
 * creates an empty requestList, subclasses append SendTunnelPackage items, and haveRequest is true
 * exactly when at least one was added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Package.Send;
using MidaNo.Message;

namespace ZenteRia.NewAccess.RequestFactory
{
    public abstract class NewAccesstRequestFactoryBase: ClientRequestFactoryBase
    {
        public NewAccesstRequestFactoryBase(InputSqlNoInqueryMessage message) : base(message)
        {
            requestList = new List<SendTunnelPackage>();
        }

        public List<SendTunnelPackage> requestList { get;private set; }
        public override bool haveRequest
        {
            get
            {
                if (requestList.Count <= 0) {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Only the factory name is printed, followed by a line break.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("工厂名称：" + FactoryName);
            return sb.ToString();
        }
    }
}
