/*
 * Response to a Sql request; the inherited fillData writes the argument's text into the Result
 * element.
 */
using SysaniaCommon;

namespace ZenteRia.Model.Message
{
    /// <summary>
    /// 发送SQL的时候发的数据,是一个表示成功与否的标志
    /// </summary>
    public class OutputSqlMessage : OutPutResponseNoDataTableMessage
    {
        public OutputSqlMessage()
        {
            requestType = EnumToString.GetName(InputMessageType.Sql);
        }
    }
}
