/*
 * Tracks how far a multi-part send has got, with isFinished comparing the sent count to the number
 * of parts.
 */
using System.Collections.Generic;

namespace ZenteRia.NewAccess.Network
{
    /// <summary>
    /// 未完成的发送数据
    /// </summary>
    public class UnfinishedDatas
    {
        /// <summary>
        /// 数据包类型
        /// </summary>
        public byte packgetType { get; set; }

        /// <summary>
        /// 已发索引
        /// </summary>
        public int sendIndex { get; set; }

        /// <summary>
        /// 列表
        /// </summary>
        public List<byte[]> dataList { get; set; }

        /// <summary>
        /// 是否已完成发送
        /// </summary>
        public bool isFinished
        {
            get
            {
                // Example: with 3 parts, a sendIndex of 3 counts as finished and 2 does not; 4 is
                // also unfinished because the test is inequality. A null list counts as finished.
                if (dataList != null && sendIndex != dataList.Count)
                {
                    //未完成   
                    return false;
                }
                else
                {
                    //已完成
                    return true;
                }
            }
        }
    }
}
