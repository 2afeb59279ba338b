/*
 * Renders the object in t as tag pairs in the message template, then lets the base class append
 * its own part. The caller sets t after construction and before the template is built.
 */
using System.Collections.Generic;
using System.Text;
using SysaniaCommon;

namespace MidaNo.Message.OutPut
{
    /// <summary>
    /// 输出泛型
    /// </summary>
    public class OutputSysaniaServerGenericityMsg<T> : SysaniaServerPublicMessage where T : new()
    {
        public T t { get; set; }

        public OutputSysaniaServerGenericityMsg(string msgType) : base(msgType)
        {
           
        }

        public override void additionalTemplate(StringBuilder strTemp)
        {
            Dictionary<string, object> addDic = this.genericityToDic<T>(t);

            if (addDic != null && addDic.Count > 0)
            {
                foreach (KeyValuePair<string, object> item in addDic)
                {
                    // The format puts the value between matching opening and closing tags, so key
                    // Maximum with value 65 gives <Maximum>65</Maximum>.
                    strTemp.AppendLine(string.Format("<{0}>{2}<{1}>", item.Key, "/" + item.Key, item.Value));
                }
            }

            base.additionalTemplate(strTemp);
        }
    }
}
