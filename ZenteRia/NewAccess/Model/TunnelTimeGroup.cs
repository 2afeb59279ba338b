using System.Data;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>A TUNNEL_Time row joined with its N_Timegroup: the group at index sid of a tunnel.</summary>
    public class TunnelTimeGroup : TimeGroup, IToBytes
    {
        /// <summary>TUNNEL_TIME_ID (what schedules and holidays refer to).</summary>
        public new int id { get; set; }
        public int tunnelId { get; set; }
        public int timeId { get; set; }
        public byte sid { get; set; }

        public override void fillData(DataRow row)
        {
            base.fillData(row);
            id = RowValue.Int(row, "TUNNEL_TIME_ID");
            tunnelId = RowValue.Int(row, "TUNNEL_ID");
            timeId = RowValue.Int(row, "TIME_ID");
            sid = (byte)RowValue.Int(row, "TIME_SID");
        }

        public byte[] ToBytes() => groupBytes();
    }
}
