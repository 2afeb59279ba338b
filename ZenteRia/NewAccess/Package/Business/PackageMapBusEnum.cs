namespace ZenteRia.NewAccess.Package.Business
{
    /// <summary>
    /// 报文枚举
    /// </summary>
    public enum PackageMapBusEnum
    {
        /// <summary>
        /// 空
        /// </summary>
        None = 0,

        /// <summary>
        /// 请求/响应通道指纹特征值
        /// </summary>
        SyncDevFGCmd = 0X5018,

        /// <summary>
        /// 撤销权限/权限同步请求结果的响应报文
        /// </summary>
        SyncDevEventsCmd = 0x5001,

        /// <summary>
        /// Values are 16-bit command codes, so the numeric value is what matters on the wire, not
        /// the declaration order.
        /// </summary>
        UploadDevVersion = 0x500D,

        getDevFGOk = SyncDevFGCmd,

        getDevVersionOK = UploadDevVersion,
    }
}
