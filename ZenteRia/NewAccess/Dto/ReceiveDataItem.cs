using System.Collections.Generic;

namespace ZenteRia.NewAccess.Dto
{
    /// <summary>
    /// 接收报文
    /// </summary>
    public class ReceiveDataItem
    {
        /// <summary>
        /// 报文头
        /// </summary>
        public byte[] headerData { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        public List<byte[]> dataList { get; set; }
    }
}
