using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Package;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.PackageHandler
{
    /// <summary>
    /// 报文处理器接口
    /// </summary>
    public interface IPakcageHandler
    {
        /// <summary>
        /// 解析报文并入库
        /// </summary>
        /// <param name="data"></param>
        void handlePackage(ReceivePackageData data);

        /// <summary>
        /// 是否继续
        /// </summary>
        /// <param name="package"></param>
        /// <param name="dataList"></param>
        /// <returns></returns>
        bool whetherToContinue(ReceivePackageData package, List<ReceiveDataItem> dataList);
    }
}
