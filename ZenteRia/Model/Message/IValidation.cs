namespace ZenteRia.Model.Message
{
    /// <summary>
    /// 数据报文合法性校验
    /// </summary>
    interface IValidation
    {
        /// <summary>
        /// 验证数据合法性
        /// (主要验证 报文长度,命令号合法性等)
        /// </summary>
        bool validateData();
    }
}
