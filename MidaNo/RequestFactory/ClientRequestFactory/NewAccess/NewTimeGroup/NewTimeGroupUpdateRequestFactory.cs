/*
 * When a time-group row changes, this factory queues a time send for every tunnel linked to that
 * group. handleFactory reads TIME_ID from the SQL message's condition. It lists the tunnel
 * time-group links with that ID and adds one SendTunnelTime per link to requestList. Those
 * requests are marked as the Combination request type.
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

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.NewTimeGroup
{
    /// <summary>
    /// 新版时段操作 带电消息
    /// </summary>
    public class NewTimeGroupUpdateRequestFactory : NewAccessUpdateRequestFactoryBase
    {
        SqlType sqlType;
        public NewTimeGroupUpdateRequestFactory(InputSqlNoInqueryMessage message, SqlType sqlType) : base(message)
        {
            this.sqlType = sqlType;
        }

        #region 工厂名称
        public override string FactoryName
        {
            get
            {
                return "时段操作";
            }
        }



        #endregion
        #region 处理更新的数据表名称
        protected override string tableName
        {
            get { return "n_timegroup"; }
        }
        #endregion
        #region 下行请求类型
        public override DeviceRequestType reqyestType
        {
            get { return DeviceRequestType.Combination; }
        }


        #endregion

        public override void handleFactory()
        {
            

            string timeId = getConditionValue("TIME_ID");

            // A blank TIME_ID adds no requests. A non-numeric one makes int.Parse throw.
            if(!string.IsNullOrWhiteSpace(timeId))
            {
                var tunnelTimeGroup = AccessTunnelTimeGroupService.Instance.listBytTimeId(int.Parse(timeId));

                foreach(var item in tunnelTimeGroup)
                {
                    // A tunnel linked to the group more than once gets one request per link.
                    requestList.Add(new SendTunnelTime(item.tunnelId, 0));
                }
            }

        }

       
    }
}
