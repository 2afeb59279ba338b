/*
 * Reads and writes ACCESS_TUNNEL rows, one for each tunnel of a device, together with the DEVICE
 * check and the TUNNEL_PASSWORD rows created with a new tunnel. A tunnel is found by TUNNEL_ID, by
 * the di column with a tunnel index, or by the device's did through a join with DEVICE. Each
 * lookup fills an AccessTunnel from the first returned row or returns null. The update methods
 * store crc values and online flags, and only the crc updates stamp UPDATE_DATE.
 */
using SysaniaCommon;
using NormeTec;
using ZenteRia.NewAccess.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using util = SysaniaCommon.Util;

namespace ZenteRia.NewAccess.Service
{
    /// <summary>
    /// 处理新数据库通道
    /// </summary>
    public class AccessTunnelService
    {
        private AccessTunnelService()
        {
        }

        public static readonly AccessTunnelService Instance = new AccessTunnelService();

        /// <summary>
        /// True when at least one DEVICE row has this did; a null table counts as absent.
        /// </summary>
        public bool deviceExsit(uint deviceId)
        {
            var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from   device where did={0} ", deviceId));
            if(dt != null && dt.Rows.Count > 0){
                return true;
            }
            return false;
        }

        /// <summary>
        ///     此函数可以通话tunnelId读取通道
        /// </summary>
        /// <param name="tunnelId"></param>
        /// <returns></returns>
        public AccessTunnel getById(int tunnelId)
        {
            var dt =
                DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from   ACCESS_TUNNEL where TUNNEL_ID={0} ", tunnelId));
            if (dt != null && dt.hasRows())
            {
                var tunnel = new AccessTunnel();
                tunnel.fillData(dt.Rows[0]);
                return tunnel;
            }
            return null;
        }

        /// <summary>
        /// PRINUM receives the crc. In the format string, {1} is the tunnel id and {2} is the
        /// timestamp, which is not the order in which they appear in the text.
        /// </summary>
        public void updatePriCrc(int tunnelId, uint crc)
        {
            DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update  ACCESS_TUNNEL set PRINUM={0}, UPDATE_DATE={2} where TUNNEL_id={1} ", crc, tunnelId, DateTime.Now.Ticks));
        }

        /// <summary>
        /// Same pattern as updatePriCrc, writing TIMENUM.
        /// </summary>
        public void updateTimeCrc(int tunnelId, uint crc)
        {
            DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update  ACCESS_TUNNEL set TIMENUM={0}, UPDATE_DATE={2} where TUNNEL_id={1} ", crc, tunnelId, DateTime.Now.Ticks));
        }
       
        /// <summary>
        /// Returns the new TUNNEL_ID, or 0 if the tunnel insert fails, and marks the new tunnel
        /// online with ON_LINE 1. The id is found by reading the row back by di and index, so those
        /// two have to identify a single tunnel; if several rows match, the first one is used.
        /// </summary>
        public int addTunnel(AccessTunnel tunnel)
        {
            List<string> sqlList = new List<string>();
            sqlList.Add(string.Format("insert into ACCESS_TUNNEL(DI,TUNNEL_INDEX,LOCK_TYPE,ON_LINE, CREATE_DATE) values({0},{1},{2},1,{3}) ",tunnel.devId,tunnel.tunnelIndex,tunnel.lockType, DateTime.Now.Ticks));
            // 添加解锁密码和管理员密码
            if (DataBaseRequestHandleCenter.Instance.ExecuteBatch(sqlList))
            {
                // 取得插入的Tunnel
                var addedTunnel = getTunelByIdAndTunnelId(tunnel.devId, tunnel.tunnelIndex);
                // The list is reused for the second batch. The result of the password batch is
                // ignored, so the id is returned even if those inserts fail.
                sqlList.Clear();
                // 添加密码
                sqlList.Add(string.Format("insert into TUNNEL_PASSWORD(TUNNEL_ID,PASSWORD_TYPE,PWD) values({0},1,'') ", addedTunnel.id));
                sqlList.Add(string.Format("insert into TUNNEL_PASSWORD(TUNNEL_ID,PASSWORD_TYPE,PWD) values({0},2,'') ", addedTunnel.id));
                DataBaseRequestHandleCenter.Instance.ExecuteBatch(sqlList);
                return addedTunnel.id;
            }
            return 0;
            
        }

        /// <summary>
        ///     此函数可以通话deviceId和tunnelId读取通道
        /// </summary>
        /// <param name="tunnelId"></param>
        /// <returns></returns>
        public AccessTunnel getTunelByDeviceIdAndTunnelId(uint deviceId, byte tunnelId)
        {
            // did is a DEVICE column reached through the join on di, unlike
            // getTunelByIdAndTunnelId, which filters ACCESS_TUNNEL.di directly.
            var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from ACCESS_TUNNEL join device on ACCESS_TUNNEL.di=device.di  where did={0} and TUNNEL_INDEX={1}", deviceId,tunnelId));
            if (dt != null && dt.Rows.Count > 0)
            {
                var tunnel = new AccessTunnel();
                tunnel.fillData(dt.Rows[0]);
                return tunnel;
            }
            return null;
        }

        public AccessTunnel getTunelByIdAndTunnelId(int id, byte tunnelIndex)
        {
            var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from ACCESS_TUNNEL   where di={0} and TUNNEL_INDEX={1}", id, tunnelIndex));
            if (dt != null && dt.Rows.Count > 0)
            {
                var tunnel = new AccessTunnel();
                tunnel.fillData(dt.Rows[0]);
                return tunnel;
            }
            return null;
        }
        /// <summary>
        /// 更新通道在线状态
        /// </summary>
        /// <param name="di"></param>
        /// <param name="tunnelIndex"></param>
        /// <param name="onLine"></param>
        /// <returns></returns>
        public bool updateTunnelOnLineSign(int di, byte tunnelIndex, byte onLine)
        {
           // Changes only the tunnel with this di and index and returns the result of
           // localRequestOk.
           return DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update ACCESS_TUNNEL set ON_LINE={0}  where di={1} and TUNNEL_INDEX={2}", onLine, di, tunnelIndex));
        }

        /// <summary>
        /// 更新所有通道在线状态
        /// </summary>
        /// <param name="onLine"></param>
        /// <param name="di"></param>
        /// <returns></returns>
        public bool updateAllTunnelOnLineSign(byte onLine, int di = -1)
        {
            // Any di of zero or below, including the default -1, updates every tunnel row. For
            // example, updateAllTunnelOnLineSign(0) sets ON_LINE to 0 on all rows, while passing
            // di 4 limits the change to that device's tunnels.
            if (di > 0)
            {
                return DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update ACCESS_TUNNEL set ON_LINE={0} where di ={1}", onLine, di));
            }
            else
            {
                return DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update ACCESS_TUNNEL set ON_LINE={0}", onLine));
            }
        }
       
    }
}
