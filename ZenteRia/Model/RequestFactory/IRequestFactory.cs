using System;
using System.Collections.Generic;

namespace ZenteRia.Model.RequestFactory
{
    /// <summary>
    /// 指定处理请求的工厂类 所需要实现的功能的接口
    /// </summary>
    public interface IRequestFactoryBase
    {
        /// <summary>
        /// 中心生成的待下发数据集
        /// </summary>
        List<Object> toBeSent { get; set; }
        /// <summary>
        /// 是否需要 功能扩展
        /// </summary>
        void extendTheProcessing();
        /// <summary>
        /// 是否需要额外处理
        /// </summary>
        bool isExtendTheProcessing();
    }
    /// <summary>
    /// None and IsCmdType sit outside the 0 to 2 range of the row operations, so a command can be
    /// told apart from an update, delete or insert.
    /// </summary>
    public enum SqlType
    {
        /// <summary>
        /// -1 means no operation and matches no real kind.
        /// </summary>
        None = -1,
        Update = 0,
        Delete = 1,
        Insert = 2,
        /// <summary>
        /// 10 is set apart from the operation codes 0 to 2.
        /// </summary>
        IsCmdType = 10,
    }
}
