/*
 * Loads a tunnel row through RowValue, so missing or NULL columns read as 0. ON_LINE counts as
 * online only when it equals 1.
 */
using System.Data;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>An ACCESS_TUNNEL row: one door/terminal index of a controller.</summary>
    public class AccessTunnel
    {
        public int id { get; set; }
        public int devId { get; set; }
        public byte tunnelIndex { get; set; }
        public int lockType { get; set; }
        public bool onLine { get; set; }
        public uint priCrc { get; set; }
        public uint timeCrc { get; set; }

        public void fillData(DataRow row)
        {
            id = RowValue.Int(row, "TUNNEL_ID");
            devId = RowValue.Int(row, "DI");
            tunnelIndex = (byte)RowValue.Int(row, "TUNNEL_INDEX");
            lockType = RowValue.Int(row, "LOCK_TYPE");
            onLine = RowValue.Int(row, "ON_LINE") == 1;
            // PRINUM and TIMENUM are read as long and cast to uint, which keeps the low 32 bits of
            // the stored CRCs.
            priCrc = (uint)RowValue.Long(row, "PRINUM");
            timeCrc = (uint)RowValue.Long(row, "TIMENUM");
        }
    }
}
