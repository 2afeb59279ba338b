using System;
using System.Collections.Generic;

namespace MidaNo
{
    public class GroupVerifyInfo
    {
        public GroupVerifyInfo()
        {
            cards = new List<long>();
        }

        /// <summary>
        /// 验证类型
        /// </summary>
        public int idType { get; set; }

        /// <summary>
        /// 验证通道
        /// </summary>
        public int tunnel { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime firstTime { get; set; }


        /// <summary>
        ///  已经设置的卡
        /// </summary>
        public List<long> cards { get; set; }

        /// <summary>
        /// 清空
        /// </summary>
        public void clear()
        {
            // Clears only the card list; firstTime stays as it was.
            cards.Clear();
        }
    }
}
