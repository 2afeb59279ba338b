/*
 * Decides whether a holiday table change is sent to devices. The handler records whether it was
 * built for the tunnel_holiday main table. For that table only deletes produce a
 * TunnelHolidayUpdateRequestFactory, while any SQL type on another table gets one.
 */
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelHoliday
{
    class TunnelHolidayRequestFactoryHandle : RequestFactoryHandleBase
    {
        bool mainTable = false;
        public TunnelHolidayRequestFactoryHandle(string talbeName,SqlType type):base(type)
        {
            
            // Equals is case-sensitive, so "TUNNEL_HOLIDAY" counts as another table and sends for
            // every SQL type.
            if ("tunnel_holiday".Equals(talbeName))
            {
                mainTable = true;
            }
        }

        /// <summary>
        /// 主表只有删除操作需要向设备下发指令 其他表的操作均下发
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {

            if (mainTable)
            {
                if (type== SqlType.Delete)
                {
                    return new TunnelHolidayUpdateRequestFactory(message,type);
                }else
                {
                    return null;
                }
            }
            else
                return new TunnelHolidayUpdateRequestFactory(message,type);
        }
    }


}
