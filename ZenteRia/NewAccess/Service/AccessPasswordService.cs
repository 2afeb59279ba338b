using System.Collections.Generic;
using SysaniaCommon;
using ZenteRia.NewAccess.Model;
using NormeTec;

namespace ZenteRia.NewAccess.Service
{
    /// <summary>
    /// 密码管理
    /// </summary>
    public class AccessPasswordService
    {

        /// <summary>
        /// 私有构造
        /// </summary>
        private AccessPasswordService()
        {
            
        }
        /// <summary>
        /// 单例
        /// </summary>
        public static readonly AccessPasswordService Instance=new AccessPasswordService();

        /// <summary>
        /// 根据门查询所有的密码设置列表
        /// </summary>
        /// <param name="tunnelId"></param>
        /// <returns></returns>
        public List<PaswordInfo> list(int tunnelId)
        {
            var list = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from TUNNEL_PASSWORD   where  TUNNEL_ID={0}  ", tunnelId)).list<PaswordInfo>();

            // Callers always get both types: a missing public (1) or forced (2) entry is filled
            // with a default object that is not saved.
            if (list.Count == 0)
            {
                list.Add(new PaswordInfo(1));
                list.Add(new PaswordInfo(2));
            }
            else if (list.Count == 1)
            {
                if (list[0].pwdType == 1)
                {
                    list.Add(new PaswordInfo(2));
                }
                else
                {
                    list.Add(new PaswordInfo(1));
                }
            }
            return list;
        }

        public void updatePublicPassword(int tunnelId,string pub)
        {
            // Updates only a row that already exists; if no row is stored for type 1, nothing
            // changes and no error is given.
            DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update TUNNEL_PASSWORD set pwd='{0}'  where tunnel_id={1} and PASSWORD_TYPE=1", NewAccessExceptionService.escapeSql(pub), tunnelId));
        }
        public void updateForcePassword(int tunnelId, string password)
        {
            DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update TUNNEL_PASSWORD set pwd='{0}'  where tunnel_id={1} and PASSWORD_TYPE=2", NewAccessExceptionService.escapeSql(password), tunnelId));
        }
        
       
    }
}
