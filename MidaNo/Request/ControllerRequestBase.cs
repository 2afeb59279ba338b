/*
 * Base for requests sent to a controller. It holds the retry count, the timeout, the send time,
 * the encoded length and a handled flag. SendRequest is the hook each subclass overrides to encode
 * into the caller's buffer and return the length; the base version returns 0.
 */
using System;
using NormeTec;

namespace MidaNo.Request
{
    /// <summary>
    /// 网络客户端向控制器发出的数据请求
    /// </summary>
    public abstract class ControllerRequestBase : RequestBase
    {
        public ControllerRequestBase(DeviceBase device)
            : base(device)
        {
            NeedAnswerRequest = true;
        }

        public bool needDelay
        {
            get;
            set;
        }

        public int requestTimes = 3;

        /// <summary>
        /// 请求的超时时间
        /// </summary>
        public virtual int requestTimeOut
        {
            get
            {
                return 5;
            }
        }

        //检查是否需要重发
        public DateTime sendTime
        {
            get;
            set;
        }

        public bool OverTime
        {
            get
            {
                // Until sendTime is set, the request never counts as overtime. After that, a
                // request sent at 10:00:00 and checked at 10:00:06 has 6 elapsed seconds, more
                // than the default 5, so it is overtime.
                if (sendTime != DateTime.MinValue)
                {
                    return new TimeSpan(DateTime.Now.Ticks - sendTime.Ticks).TotalSeconds > requestTimeOut;
                }
                return false;
            }
        }

        /// <summary>
        /// Every request reads the same shared DataBaseRequestHandleCenter.Instance.
        /// </summary>
        protected NormeTec.DataBaseRequestHandleCenter localDataBase = NormeTec.DataBaseRequestHandleCenter.Instance;
        
        public virtual string RequestName
        {
            get { return string.Empty; }
        }

        public int sendBackLength {
            get;
            set;
        }

        public bool bHandled { get; set; }

        public bool NeedAnswerRequest
        {
            get;
            set;
        }

        public virtual int SendRequest(byte[] buffer) { return 0; }

        public override string ToString()
        {
            return string.Format("{0},当前次数{1},{2}", RequestName,requestTimes,OverTime?"超时":"未超时");
        }
    }
}
