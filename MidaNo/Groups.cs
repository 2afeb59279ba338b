/*
 * Tracks, per tunnel, the cards presented for group verification at the center. addCenterInfo
 * collects cards into a GroupVerifyInfo until groupCenterVerifySeconds have passed since the first
 * one, then starts a fresh group. clearCenterInfo drops a tunnel's group.
 */
using System;
using System.Collections.Generic;
using SysaniaCommon;
using ZenteRia.Config;

namespace MidaNo
{
    public class Groups
    {
        /// <summary>
        /// 分类器类型
        /// </summary>
        public int idytpe { get; set; }

        /// <summary>
        /// 当前通道卡号
        /// </summary>
        public Dictionary<Int32, List<Int64>> cards { get; set; }

        /// <summary>
        /// 原始卡
        /// </summary>
        public Dictionary<Int32, List<Int64>> srcCards { get; set; }

        /// <summary>
        /// 当前通道号
        /// </summary>
        public int tunnel;

        /// <summary>
        /// 中心验证卡信息
        /// </summary>
        public Dictionary<Int32, GroupVerifyInfo> centerInfo { get; set; }

        public Groups()
        {
            cards = new Dictionary<int, List<long>>();
            this.srcCards = new Dictionary<int, List<long>>();
            centerInfo = new Dictionary<int, GroupVerifyInfo>();
        }

        /// <summary>
        /// Removing a tunnel with no group does nothing.
        /// </summary>
        public void clearCenterInfo(int tunnel)
        {
            Logger.Debug("清空:" + tunnel);
            if (this.centerInfo.ContainsKey(tunnel))
            {
                this.centerInfo.Remove(tunnel);
            }
        }

        /// <summary>
        /// The window counts from the group's first card, because later adds do not move firstTime.
        /// With 10 seconds, cards at 0 s and 5 s share a group; a card at 12 s discards it and
        /// starts a new group holding only itself. A repeated card is appended again.
        /// </summary>
        public void addCenterInfo(int tunnel, long card)
        {
            Logger.Info("新增:" + tunnel + "," + card);
            //如果已经存在
            if (this.centerInfo.ContainsKey(tunnel))
            {
                var gvInfo = this.centerInfo[tunnel];
                //如果已经超时
                if ((new TimeSpan(DateTime.Now.Ticks - gvInfo.firstTime.Ticks).TotalSeconds > AppConfig.Instance.groupCenterVerifySeconds))
                {
                    Logger.Debug("去除中心验证组:" + tunnel + "," + card);
                    this.centerInfo.Remove(tunnel);
                }
                else
                {
                    this.centerInfo[tunnel].cards.Add(card);
                    Logger.Debug("1当前中心验证组数:" + this.centerInfo.Count + "," + card);
                    return;
                }
            }
            var gg = new GroupVerifyInfo();
            gg.cards.Add(card);
            gg.firstTime = DateTime.Now;
            this.centerInfo.Add(tunnel, gg);
            Logger.Debug("当前中心验证组数:" + this.centerInfo.Count + "," + card);
        }
    }
}
