/*
 * Builds a server message as tagged text. A constructor stores the message type in the inherited
 * SourceData, and callers set the device and tunnel properties. fillData then writes the inherited
 * Header, the type between RequestTypeStart and RequestTypeEnd, and one tag per property after the
 * passed data. additionalTemplate closes the text with Footer and stores it in Message, so
 * properties must be set before fillData runs. genericityToDic separately copies an object's
 * public properties into a name-value dictionary.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using SysaniaCommon;
using ZenteRia.Model.Message;
using ZenteRia.Events;
using ZenteRia.Config;

namespace MidaNo.Message.OutPut
{
    public class SysaniaServerPublicMessage:OutPutMessageBase
    {
        public SysaniaServerPublicMessage(string msgType)
        {
            // Only the type is set, so the tunnel and device properties stay null and fillData
            // renders them as empty tags, e.g. <devDi></devDi>.
            SourceData = msgType;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public SysaniaServerPublicMessage(string devDi,string devSid ,string tunnelID, string tunnelIndex, string msgType)
        {
            this.devDi = devDi;
            this.devSid = devSid;
            this.tunnelID = tunnelID;
            this.tunnelIndex = tunnelIndex;
            SourceData = msgType;
        }
        /// <summary>
        /// 消息唯一ID
        /// </summary>
        public string msgUniqueID
        {
            get;
            set;
        }
        /// <summary>
        /// 通道索引
        /// </summary>
        public string tunnelIndex
        {
            get;
            set;
        }

        /// <summary>
        /// 通道ID
        /// </summary>
        public string tunnelID
        {
            get;
            set;
        }

        /// <summary>
        /// 设备DI
        /// </summary>
        public string devDi
        {
            get;
            set;
        }

        /// <summary>
        /// 设备SID
        /// </summary>
        public string devSid
        {
            get;
            set;
        }
        /// <summary>
        /// 附加消息
        /// </summary>
        public string additionalMsg
        {
            get;
            set;
        }
        /// <summary>
        /// 弹窗消息类型 对应弹窗处理类型 
        /// 对应的PopupEventModelType
        /// </summary>
        public int PopupEventModelType { get; set; }
        /// <summary>
        /// 填充数据
        /// </summary>
        public override void fillData(object data)
        {
            StringBuilder result = new StringBuilder();

            result.AppendLine(Header);
            // The arguments are reordered by index, so SourceData lands between the start marker
            // and the end marker.
            result.AppendLine(string.Format("{0}{2}{1}", RequestTypeStart, RequestTypeEnd, SourceData));
            // data must not be null, because ToString is called on it directly.
            result.Append(string.Format("<Msg>{0}</Msg>", data.ToString()));
            result.Append(string.Format("<additionalMsg>{0}</additionalMsg>", additionalMsg));
            result.Append(string.Format("<msgUniqueID>{0}</msgUniqueID>", msgUniqueID));
            result.Append(string.Format("<tunnelID>{0}</tunnelID>", tunnelID));
            // The int is written as a number, e.g. 3 for PriSendProgressbarMsg, not as the enum
            // name.
            result.Append(string.Format("<popupEventModelType>{0}</popupEventModelType>", PopupEventModelType));
            result.Append(string.Format("<tunnelIndex>{0}</tunnelIndex>", tunnelIndex));
            result.Append(string.Format("<devDi>{0}</devDi>", devDi));
            result.Append(string.Format("<devSid>{0}</devSid>", devSid));

            // Always the last step: overrides can append extra tags before Footer, and in this
            // class Message is assigned only inside this hook.
            additionalTemplate(result);
        }

        /// <summary>
        /// 附加xml模板问题
        /// </summary>
        public virtual void additionalTemplate(StringBuilder strTemp)
        {
            // AppendLine also adds a newline, so Message ends with a line break after Footer.
            strTemp.AppendLine(Footer);
            Message = strTemp.ToString();
        }

        /// <summary>
        /// 解析类的属性到字典
        /// </summary>
        public Dictionary<string, object> genericityToDic<T>(T t) where T : new()
        {
            // Stays null when no public instance properties are found, so callers get null rather
            // than an empty dictionary.
            Dictionary<string, object> result = null;
            // GetType returns the runtime type, so a derived object passed as T also contributes
            // its extra properties.
            PropertyInfo[] pInfos = t.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);
            if (pInfos != null && pInfos.Length != 0)
            {
                result = new Dictionary<string, object>();

                object value = null;
                foreach (var item in pInfos)
                {
                    // Properties rejected by IsFundamental are left out entirely rather than added
                    // with a null value.
                    if (item.PropertyType.IsFundamental())
                    {
                        value = item.GetValue(t, null);
                        result.Add(item.Name, value);
                    }
                }
            }
            return result;
        }
    }
}
