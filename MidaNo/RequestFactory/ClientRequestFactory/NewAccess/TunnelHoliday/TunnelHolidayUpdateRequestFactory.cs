/*
 * Describes tunnel holiday changes to the shared update pipeline with a name, a table and the
 * NonRealTime request type. The handle creates it for deletes on the tunnel_holiday master table
 * and for every change on the detail tables. No handleFactory is overridden, so the inherited
 * logic turns the change into requests.
 */
using SysaniaCommon;
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;
using ZenteRia.NewAccess.Service;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelHoliday
{
    /// <summary>
    /// 通道节假日 带电
    /// </summary>
    public class TunnelHolidayUpdateRequestFactory : NewAccessUpdateRequestFactoryBase
    {

        /// <summary>
        /// Set from the handle's type, for example Delete for a master-table change; nothing in
        /// this class reads it.
        /// </summary>
        SqlType sqlType;
        public TunnelHolidayUpdateRequestFactory(InputSqlNoInqueryMessage message,SqlType sqlType) : base(message)
        {
            this.sqlType = sqlType;
        }

        #region 工厂名称
        public override string FactoryName
        {
            get
            {
                return "通道节假日";
            }
        }



        #endregion
        #region 处理更新的数据表名称
        protected override string tableName
        {
            // Reports tunnel_holiday even when the handle built this factory for a detail-table
            // change.
            get { return "tunnel_holiday"; }
        }
        #endregion
        #region 下行请求类型
        public override DeviceRequestType reqyestType
        {
            // NonRealTime queues holiday changes for a later sync instead of sending them at once.
            get { return DeviceRequestType.NonRealTime; }
        }
        #endregion

    }
}
