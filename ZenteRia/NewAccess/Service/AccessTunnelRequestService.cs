/*
 * Manages pending batch requests in T_TUNNEL_REQUEST, where each row holds a tunnel, a request
 * type and a count. listByRequestType first purges requests whose tunnel no longer exists, then
 * returns those of the given type whose tunnel and device are both marked online. countMinus
 * lowers the count of each handled request by one, and clearRequest removes one type for one
 * tunnel outright.
 */
using SysaniaCommon;
using SysaniaCommon.NetWork;
using NormeTec;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using System.Collections.Generic;
using System.Linq;
using util = SysaniaCommon.Util;

namespace ZenteRia.NewAccess.Service
{
    /**
     *  记录通道批量请求的service
     */
    public class AccessTunnelRequestService
    {
        private AccessTunnelRequestService()
        {
        }

        public static readonly AccessTunnelRequestService Instance = new AccessTunnelRequestService();
        
        public List<TunnelRequest> listByRequestType(DeviceRequestType request)
        {
            // This runs before the select, so orphaned requests are deleted rather than only being
            // left out by the inner join.
            DataBaseRequestHandleCenter.Instance.localRequestOk("delete from T_TUNNEL_REQUEST where tunnel_id not in(select TUNNEL_ID from ACCESS_TUNNEL)");
            var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select a.*,b.TUNNEL_INDEX,c.DI from T_TUNNEL_REQUEST a inner join ACCESS_TUNNEL b on a.TUNNEL_ID = b.TUNNEL_ID inner join DEVICE c on b.DI = c.DI where a.REQUEST_TYPE = {0} and b.ON_LINE = 1 and c.ONL = 1 ", (int)request));
            return dt.list<TunnelRequest>();
        }

        public void clearRequest(int tunnelId, DeviceRequestType requestType)
        {
             DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("delete from T_TUNNEL_REQUEST where REQUEST_TYPE={0} and TUNNEL_ID={1} ", (byte)requestType, tunnelId));
        }

        public void countMinus(List<TunnelRequest> list)
        {
            List<string> sqlList = new List<string>();
            foreach (var item in list)
            {
                // A count of 1 or less deletes the row; higher counts drop by one, so 3 becomes 2
                // and 1 is removed. All changes go in one batch, which is skipped when the list is
                // empty.
                if(item.requestCount <= 1)
                {
                    // 删除记录
                    sqlList.Add(string.Format("delete from T_TUNNEL_REQUEST where REQUEST_TYPE={0} and TUNNEL_ID={1} ", item.requestType, item.tunnelId));
                }else{
                    // 更新计数
                    sqlList.Add(string.Format(" update T_TUNNEL_REQUEST set REQUEST_COUNT={2} where REQUEST_TYPE={0} and TUNNEL_ID={1} ", item.requestType, item.tunnelId, item.requestCount - 1));
                }
            }
            if (sqlList.Count > 0)
            DataBaseRequestHandleCenter.Instance.ExecuteBatch(sqlList);
        }
    }
}
