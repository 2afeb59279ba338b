/*
 * Handles the device's one-byte reply to an unlock command by matching it against the device's
 * currentRequestQueue. That queue is keyed by tunnel id text, and its values are passed to
 * updateByRVID. On success, the first entry whose key equals this tunnel id has its request
 * updated to 1 through AccessCfvRequestService and is then removed from the queue. A failure reply
 * updates no request.
 */
namespace ZenteRia.NewAccess.PackageHandler
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SysaniaCommon;

    using ZenteRia.NewAccess.Dto;
    using ZenteRia.NewAccess.Model;
    using ZenteRia.NewAccess.Package;
    using ZenteRia.NewAccess.Service;

    public class AckUnlockInstructionHandler : HandlerBase
    {
        #region Properties

        /// <summary>
        /// Gets the package length.
        /// </summary>
        protected override int packageLength => 1;

        #endregion

        #region Methods

        /// <summary>
        /// The do handle data.
        /// </summary>
        /// <param name="package">
        /// The package.
        /// </param>
        /// <param name="dataList">
        /// The data list.
        /// </param>
        protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
        {
            var items = itemsToBytesList(dataList) ;
            if (items.Count == 1)
            {
                var result = "";
                if (items[0][0] == 0x01)
                {
                    Logger.Debug($"开锁指令应答：通道ID{package.tunnelId.ToString()} 索引：{package.tunnelIndex}");
                    if (package.client.currentDev.currentRequestQueue != null)
                    {
                        foreach (var item in package.client.currentDev.currentRequestQueue)
                        {
                            // Keys are compared as strings, so tunnelId 12 matches the key "12".
                            if (item.Key == package.tunnelId.ToString())
                            {
                                AccessCfvRequestService.Instance.updateByRVID(item.Value, 1);
                                result = item.Key;
                                
                                // The loop stops at the first match. Removal is left until after
                                // the loop, because changing a dictionary while enumerating it
                                // throws.
                                break;
                            }
                        }
                    }
                }
                // result stays empty unless a match was found, so on failure or no match nothing
                // is removed unless the queue holds an empty key.
                if (package.client.currentDev.currentRequestQueue.Keys.Contains(result))
                {
                    package.client.currentDev.currentRequestQueue.Remove(result);
                }
            }
        }

        #endregion
    }
}
