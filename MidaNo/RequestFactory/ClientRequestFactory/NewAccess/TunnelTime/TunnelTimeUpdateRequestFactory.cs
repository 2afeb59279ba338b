/*
 * Declares the name, table and request type used for tunnel_time changes. It does not override
 * handleFactory, so request building comes entirely from NewAccessUpdateRequestFactoryBase.
 */
using SysaniaCommon;
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelTime
{
    /// <summary>
    /// 通道时段 带电
    /// </summary>
    public class TunnelTimeUpdateRequestFactory : NewAccessUpdateRequestFactoryBase
    {
        SqlType sqlType;

        public TunnelTimeUpdateRequestFactory(InputSqlNoInqueryMessage message,SqlType sqlType):base(message)
        {
            this.sqlType = sqlType;
        }

        #region 工厂名称
        public override string FactoryName
        {
            get
            {
                return "通道时段";
            }
        }



        #endregion
        #region 处理更新的数据表名称
        protected override string tableName
        {
            get { return "tunnel_time"; }
        }
        #endregion
        #region 下行请求类型
        /// <summary>
        /// Real puts these changes in the same request type as the password and command factories;
        /// time groups use Combination instead.
        /// </summary>
        public override DeviceRequestType reqyestType
        {
            get { return DeviceRequestType.Real; }
        }

        #endregion
    }
}
