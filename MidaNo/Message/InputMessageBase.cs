/*
 * Base for incoming commands wrapped in <Command> tags. validateData checks for both tags and runs
 * doValidateData, which pulls out the SQL, the request id and the named parameters. getResult then
 * runs the subclass query, but only once SQL has been found. Subclasses override doValidateData to
 * call the base first, create their reply, and then call initResponseMessage.
 */
using System;
using SysaniaCommon;
using SysaniaCommon.Text;
using NormeTec;
using System.Collections.Generic;
using ZenteRia.Model.Message;

namespace MidaNo.Message
{
    public abstract class InputMessageBase : MessageBase, IValidation
    {
        public InputMessageBase(string msg)
        {
            Header = "<Command>";
            Footer = "</Command>";
            this.Message = msg.Trim();
            Parms = new Dictionary<string, object>();
        }
        public OutPutResponseMessage responseMessage { get; protected set; }
        public int Ri { get; set; }
        public Dictionary<string, object> Parms { get; private set; }
        /// <summary>
        /// Returns false instead of throwing, so missing tags, an unparsable RequestID or a
        /// repeated parameter name all end as false.
        /// </summary>
        public bool validateData()
        {
            bool result = true;
            try
            {
                if (this.Message.Contains(Header) && this.Message.Contains(Footer))
                    doValidateData();
                else
                    result = false;
            }
            catch
            {
                result = false;
            }
            return result;
        }
        public object getResult()
        {
            if (!string.IsNullOrWhiteSpace(this.SourceData))
                return doGetResult();
            return null;
        }
        /// <summary>
        /// Needs SourceData and Ri to be set already, so it must follow base.doValidateData; a null
        /// reply is left alone.
        /// </summary>
        protected void initResponseMessage()
        {
            if (responseMessage != null)
            {
                responseMessage.SourceData = this.SourceData;
                responseMessage.Ri = Ri;
            }
        }
        protected virtual void doValidateData()
        {
            this.SourceData = RegexPlus.getRegexData("Sql", this.Message);
            // Parameter markers written with ':' become '@' markers, so ':id' turns into '@id'.
            this.SourceData = SourceData.Replace(":", "@");
            Ri = int.Parse(RegexPlus.getRegexData("RequestID", this.Message));
            foreach (var str in RegexPlus.getRegexParms(SourceData))
            {
                if (str.ToLower().Contains("bin_"))
                    Parms.Add(str, EncodeAndDecode.uudecode(RegexPlus.getRegexData(str, this.Message)));
                else
                    Parms.Add(str, RegexPlus.getRegexData(str, this.Message));
            }
        }
        protected abstract object doGetResult();
    }
}
