/*
 * Keeps the TUNNEL_Time link table between tunnels and N_Timegroup time groups, through one shared
 * instance. addTimeGroup replaces a tunnel's links: it deletes the old rows, reuses or creates
 * each time group, then inserts new links numbered in list order. The read methods join link rows
 * to their time groups and return them as lists, or as dictionaries keyed by slot number or time
 * group id.
 */
using SysaniaCommon;
using NormeTec;
using ZenteRia.NewAccess.Model;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRia.NewAccess.Service
{
    public class AccessTunnelTimeGroupService
    {
        public static readonly AccessTunnelTimeGroupService Instance = new AccessTunnelTimeGroupService();
        private AccessTunnelTimeGroupService()
        {

        }

        public bool addTimeGroup(int tunnelId,List<TimeGroup>list)
        {
            // Old links are removed before any new ones are inserted.
            deleteByDeviceIDAndTunnel(tunnelId);
            var allGroupList = AccessTimeGroupService.Instance.allGroup();

            var newGroup = new List<TunnelTimeGroup>();
            foreach (var item in list)
            {
                // An id of 0 means no stored group matched; the new group is saved and appended to
                // the cached list, so later entries are compared against it too.
                var id = AccessTimeGroupService.Instance.getIdByData(item, allGroupList);
                if (id==0)
                {
                    id = AccessTimeGroupService.Instance.AddGroup(item);
                    allGroupList.Add(item);
                }
                // The caller's TimeGroup objects get their stored ids written back.
                item.id = id;
                TunnelTimeGroup g = new TunnelTimeGroup();
                g.tunnelId = tunnelId;
                g.timeId = item.id;
                newGroup.Add(g);
            }

            return AddTunnelTimeGroups(newGroup);
        }

        public bool AddTunnelTimeGroups(List<TunnelTimeGroup> list)
        {
            // Slot numbers restart at 0 on each call and follow list order, so three groups get
            // TIME_SID 0, 1 and 2.
            int timeSid = 0;
           

            List<string> sql = new List<string>();
            foreach (var item in list)
            {
                sql.Add($"insert into TUNNEL_Time(TUNNEL_ID,TIME_ID,TIME_SID) values ({item.tunnelId},{item.timeId},{timeSid++}) ");

            }

            return DataBaseRequestHandleCenter.Instance.ExecuteBatch(sql);
        }

        public void deleteByDeviceIDAndTunnel(int tunnelId) {

            DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("delete from TUNNEL_Time where TUNNEL_ID={0} ", tunnelId));

        }

        public void deleteByDeviceIDAndTunnel(int id,byte tunnel)
        {
            // This overload finds the tunnel through ACCESS_TUNNEL by device id and tunnel index
            // instead of by tunnel id.
            DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("delete from TUNNEL_Time where TUNNEL_ID=(select TUNNEL_ID from ACCESS_TUNNEL WHERE DI={0} AND TUNNEL_INDEX={1}) ",id,tunnel));
        }
        
        public Dictionary<byte,TunnelTimeGroup> getDicByTunnelId(int tunnelId)
        {
            Dictionary<byte, TunnelTimeGroup> di = new Dictionary<byte,TunnelTimeGroup>();
            var list= DataBaseRequestHandleCenter.Instance.localRequestDataTable($"select * from   TUNNEL_Time join N_Timegroup on TUNNEL_Time.TIME_ID =N_Timegroup.TIME_ID  where tunnel_id={tunnelId}   ").list<TunnelTimeGroup>();
            foreach (var item in list)
            {
                // Dictionary.Add throws if two rows share the same sid.
                di.Add(item.sid, item);
            }

            return di;
        }


        public Dictionary<int, TunnelTimeGroup> getIdDicByTunnelId(int tunnelId)
        {
            Dictionary<int, TunnelTimeGroup> di = new Dictionary<int, TunnelTimeGroup>();
            var list = DataBaseRequestHandleCenter.Instance.localRequestDataTable($"select * from   TUNNEL_Time join N_Timegroup on TUNNEL_Time.TIME_ID =N_Timegroup.TIME_ID  where tunnel_id={tunnelId}   ").list<TunnelTimeGroup>();
            foreach (var item in list)
            {
                // Keyed by time group id, so the same group linked twice to the tunnel makes Add
                // throw.
                di.Add(item.id, item);
            }

            return di;
        }

        public List<TunnelTimeGroup> listBytTimeId(int timeId) {

           // Returns every tunnel link of one time group, ordered by slot.
           return  DataBaseRequestHandleCenter.Instance.localRequestDataTable($" select * from   TUNNEL_Time     join  N_Timegroup on TUNNEL_Time.TIME_ID=N_Timegroup.TIME_ID   where N_Timegroup.TIME_ID={timeId} order by TIME_SID asc    ").list<TunnelTimeGroup>(); ;
         }

        public List<TunnelTimeGroup> list(int tunnelId)
        {
            return DataBaseRequestHandleCenter.Instance.localRequestDataTable($" select * from   TUNNEL_Time     join  N_Timegroup on TUNNEL_Time.TIME_ID=N_Timegroup.TIME_ID   where tunnel_id={tunnelId} order by TIME_SID asc    ").list<TunnelTimeGroup>();           ; ;
        }
    }
}
