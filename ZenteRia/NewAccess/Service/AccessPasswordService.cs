/*
 * Reads and writes a tunnel's passwords, stored as TUNNEL_PASSWORD rows of type 1 and type 2. When
 * the table holds fewer than two rows for the tunnel, list pads the result with default
 * PaswordInfo objects, and these defaults are not saved. The two update methods each write one
 * type with a parameterized UPDATE OR INSERT keyed on tunnel and type.
 */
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

            if (list.Count == 0)
            {
                list.Add(new PaswordInfo(1));
                list.Add(new PaswordInfo(2));
            }
            else if (list.Count == 1)
            {
                // With one stored row, only its counterpart is added, and any stored type other
                // than 1 gets a type 1 default.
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
            // Updates the type 1 row, or adds it when none is stored.
            DataBaseRequestHandleCenter.Instance.localRequestOk("update or insert into TUNNEL_PASSWORD(TUNNEL_ID,PASSWORD_TYPE,PWD) values(@tunnelId,1,@pwd) matching(TUNNEL_ID,PASSWORD_TYPE)", new Dictionary<string, object> { { "tunnelId", tunnelId }, { "pwd", pub } });
        }
        /// <summary>
        /// Same upsert as the public password, but for type 2.
        /// </summary>
        public void updateForcePassword(int tunnelId, string password)
        {
            DataBaseRequestHandleCenter.Instance.localRequestOk("update or insert into TUNNEL_PASSWORD(TUNNEL_ID,PASSWORD_TYPE,PWD) values(@tunnelId,2,@pwd) matching(TUNNEL_ID,PASSWORD_TYPE)", new Dictionary<string, object> { { "tunnelId", tunnelId }, { "pwd", password } });
        }
        
       
    }
}
