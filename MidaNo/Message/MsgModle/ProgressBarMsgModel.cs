namespace MidaNo.Message.MsgModle
{
    /// <summary>
    /// 进度条消息结构
    /// </summary>
    public class ProgressBarMsgModel
    {
        /// <summary>
        /// 组标题
        /// </summary>
        public string GroupTitle
        {
            // Data for a progress bar popup; CurrentValue is expected to lie between Minimum and
            // Maximum, and nothing here enforces that order.
            get;
            set;
        }

        /// <summary>
        /// 文本信息
        /// </summary>
        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// 最小值
        /// </summary>
        public int Minimum
        {
            get;
            set;
        }

        /// <summary>
        /// 最大值
        /// </summary>
        public int Maximum
        {
            get;
            set;
        }

        /// <summary>
        /// 当前的值
        /// </summary>
        public int CurrentValue
        {
            get;
            set;
        }
    }
}
