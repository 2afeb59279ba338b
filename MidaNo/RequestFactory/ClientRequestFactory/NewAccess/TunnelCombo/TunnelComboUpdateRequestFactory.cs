/*
 * Describes tunnel_combo changes to the shared update pipeline through three overrides: a display
 * name, the table name and the Combination request type. No handleFactory override appears here,
 * so building the requests is left to the inherited NewAccessUpdateRequestFactoryBase logic.
 */
using SysaniaCommon;
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.RequestFactory;
using ZenteRia.NewAccess.Service;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelCombo
{
    /// <summary>
    /// 通道组合权限下发工厂
    /// </summary>
    public class TunnelComboUpdateRequestFactory : NewAccessUpdateRequestFactoryBase
    {
        /// <summary>
        /// Holds the SQL type handed in by the handle; no member of this class reads it.
        /// </summary>
        SqlType sqlType;
        public TunnelComboUpdateRequestFactory(InputSqlNoInqueryMessage message, SqlType sqlType) : base(message)
        {
            this.sqlType = sqlType;
        }

        #region 工厂名称
        public override string FactoryName
        {
            get
            {
                return "通道组合权限";
            }
        }



        #endregion
        #region 处理更新的数据表名称
        protected override string tableName
        {
            // This is the table name the factory reports for the change it handles.
            get { return "tunnel_combo"; }
        }
        #endregion
        #region 下行请求类型
        public override DeviceRequestType reqyestType
        {
            // Combination routes combined privilege changes into the combination request queue.
            get { return DeviceRequestType.Combination; }
        }

        #endregion

       
    }
}
