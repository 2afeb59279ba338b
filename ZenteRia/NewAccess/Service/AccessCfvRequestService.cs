/*
 * Sets the state of center validation requests in CFV_REQUEST through one shared instance.
 */
using System.Collections.Generic;
using NormeTec;

namespace ZenteRia.NewAccess.Service
{
    /// <summary>Center validation requests (CFV_REQUEST) answered by a remote unlock.</summary>
    public class AccessCfvRequestService
    {
        public static readonly AccessCfvRequestService Instance = new AccessCfvRequestService();

        private AccessCfvRequestService()
        {
        }

        /// <summary>
        /// Updates every row with this RVID, binding both values as parameters, and returns
        /// localRequestOk's result.
        /// </summary>
        public bool updateByRVID(int rvid, int state)
        {
            return DataBaseRequestHandleCenter.Instance.localRequestOk("update CFV_REQUEST set STATE=@state where RVID=@rvid",
                new Dictionary<string, object> { { "@state", state }, { "@rvid", rvid } });
        }
    }
}
