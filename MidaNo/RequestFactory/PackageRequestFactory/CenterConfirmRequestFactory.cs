/*
 * Builds the answer to a center-confirmation check from an access device. It fills
 * OutputCenterConfirmMessage with the employee rows for the presented card or card group. The old
 * flag picks between two paths. Old devices look the card up directly, or use the group path when
 * more is set. New devices check the ACCESSPRI rt column for the tunnel and fall back to the group
 * path on failure. The group path reads the cards collected in di.groups.centerInfo, and the
 * tunnel's center info is cleared at the end.
 */
using MidaNo.Message;
using MidaNo.Request;
using NormeTec; 
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace MidaNo.RequestFactory.PackageRequestFactory
{
    public class CenterConfirmRequestFactory : PackageRequestFactoryBase
    {
        /// <summary>
        /// The old flag selects the device variant handled. The more flag asks for the multi-card
        /// group path, and handleFactory can also set it.
        /// </summary>
        private bool old;
        private bool more;
        private AccessDevice di;
        private int tunnel;
        private long cardNum;
        public CenterConfirmRequestFactory(AccessDevice di, int tunnel, long cardNum, bool old, bool more)
        {
            this.di = di;
            this.tunnel = tunnel;
            this.cardNum = cardNum;
            this.more = more;
            this.old = old;
        }
        public override string FactoryName
        {
            get { return "中心验证"; }
        }
        /// <summary>
        /// Creates the output message first, so every path, even one that finds nothing, returns a
        /// message.
        /// </summary>
        public override void handleFactory()
        {
            OutPutMessage = new OutputCenterConfirmMessage();
            // Clears bits 32 to 35 of the card number before matching ids.id. For example,
            // 0x0F00000001 becomes 1.
            long id = cardNum & 0xF0FFFFFFFF;
            // Maps the tunnel into 1 to 5. Tunnel 7 gives 2, and tunnels 5 and 10 give 5.
            int t = tunnel % 5;
            if (t == 0)
            {
                t = 5;
            }
            int groupTunnel = tunnel;
            // Doubles single quotes so the device name fits inside the quoted SQL literal.
            string dnm = di.deviceName == null ? null : di.deviceName.Replace("'", "''");
            if (old)
            {
                if (!more)
                {
                    OutPutMessage.fillData(DataBaseRequestHandleCenter.Instance.localRequestDataTable(
                    string.Format("select {0} as di,'{1}' as dnm,{2} as tunnel,ids.wi,nm,num ,pht,id from ids join employee on ids.wi=employee.wi where ids.id={3}  ",
                    di.di, dnm, tunnel, id), null));
                }
                else
                {
                    // Old devices key their group data by the reduced tunnel t. The new path keys
                    // it by the full tunnel.
                    groupTunnel = t;
                }
            }
            else
            {
                // Looks up the unmasked card number, while the later employee query uses the
                // masked one.
                DataTable table = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select rt{0},idtype from ACCESSPRI where id={1} and di={2}", t, cardNum, di.di), null);
                // Only a first-column value of exactly "1", the rt value for this tunnel, counts
                // as a single-card pass.
                if (table != null && table.Rows.Count > 0 && "1".Equals(table.Rows[0][0].ToString()))
                {
                    OutPutMessage.fillData(DataBaseRequestHandleCenter.Instance.localRequestDataTable(
                    string.Format("select {0} as di,'{1}' as dnm,{2} as tunnel,ids.wi,nm,num ,pht,id from ids join employee on ids.wi=employee.wi where ids.id={3}  ",
                    di.di, dnm, tunnel, cardNum & 0xF0FFFFFFFF), null));
                }
                else
                {
                    // A failed or missing single-card right switches to the group path, still
                    // keyed by the full tunnel.
                    more = true;
                }
            }
            if (more)
            {
                SysaniaCommon.Logger.Info("开始处理多人远程中心验证:中心验证组数：" + di.groups.centerInfo.Count);
                // Without an entry for groupTunnel, or without cards, nothing is filled.
                if (di.groups.centerInfo.ContainsKey(groupTunnel))
                {
                    GroupVerifyInfo verifyInfo = di.groups.centerInfo[groupTunnel];
                    if (verifyInfo.cards != null && verifyInfo.cards.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("(");
                        for (int i = 0; i < verifyInfo.cards.Count; i++)
                        {
                            if (i > 0)
                            {
                                sb.Append(",");
                            }
                            // Each card is masked the same way as the single-card id before it
                            // goes into the IN list, for example (1,2).
                            sb.Append(verifyInfo.cards[i] & 0xF0FFFFFFFF);
                        }
                        sb.Append(")");
                        OutPutMessage.fillData(DataBaseRequestHandleCenter.Instance.localRequestDataTable(
                        string.Format("select {0} as di,'{1}' as dnm,{2} as tunnel,ids.wi,nm,num ,pht,id from ids join employee on ids.wi=employee.wi where ids.id in {3}  ",
                        di.di, dnm, tunnel, sb), null));
                    }
                }
                // Old devices also drop all their group state, not only this tunnel's.
                if (old)
                {
                    di.clearGroups();
                }
            }
            // Runs on every path, so this tunnel's collected center info is consumed by one
            // confirmation.
            di.groups.clearCenterInfo(tunnel);
        }
    }
}
