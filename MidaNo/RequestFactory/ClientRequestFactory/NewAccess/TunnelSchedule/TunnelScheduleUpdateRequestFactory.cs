/*
 * Describes tunnel_schedule changes to the shared update pipeline with a display name, the table
 * name and the ScheduleAndText request type. No handleFactory is overridden here, so the inherited
 * NewAccessUpdateRequestFactoryBase logic builds the requests from the change message.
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

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelSchedule
{
    /// <summary>
    /// 通道排班带电工厂
    /// </summary>
    public class TunnelScheduleUpdateRequestFactory : NewAccessUpdateRequestFactoryBase
    {
        /// <summary>
        /// Holds the SQL type from the handle, such as Insert or Delete; no member here reads it.
        /// </summary>
        SqlType sqlType;
        public TunnelScheduleUpdateRequestFactory(InputSqlNoInqueryMessage message, SqlType sqlType) : base(message)
        {
            this.sqlType = sqlType;
        }

        #region 工厂名称
        public override string FactoryName
        {
            get
            {
                return "通道排班";
            }
        }



        #endregion
        #region 处理更新的数据表名称
        protected override string tableName
        {
            // This is the table name the factory reports for schedule changes.
            get { return "tunnel_schedule"; }
        }
        #endregion
        #region 下行请求类型
        public override DeviceRequestType reqyestType
        {
            // ScheduleAndText groups schedule changes with the schedule-and-text sync rather than
            // a real-time send.
            get { return DeviceRequestType.ScheduleAndText; }
        }

        #endregion
    }
}
