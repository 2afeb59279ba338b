/*
 * Holds one pending tunnel request read from a DataRow: fillData copies five integer columns into
 * the properties and narrows TUNNEL_INDEX to a byte.
 */
using System.Data;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>A pending T_TUNNEL_REQUEST row with its tunnel index and device.</summary>
    public class TunnelRequest
    {
        public int tunnelId { get; set; }
        public int requestType { get; set; }
        public int requestCount { get; set; }
        public int di { get; set; }
        public byte tunnelIndex { get; set; }

        public void fillData(DataRow row)
        {
            tunnelId = RowValue.Int(row, "TUNNEL_ID");
            requestType = RowValue.Int(row, "REQUEST_TYPE");
            requestCount = RowValue.Int(row, "REQUEST_COUNT");
            di = RowValue.Int(row, "DI");
            // In the default unchecked context the cast keeps only the low eight bits, so a stored
            // 300 would become 44.
            tunnelIndex = (byte)RowValue.Int(row, "TUNNEL_INDEX");
        }
    }
}
