using System.Collections.Generic;
using System.Data;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>
    /// A TUNNEL_HOLIDAY_IDS row: a date range and the time group used in it. Device item, 8 bytes:
    /// start yy MM dd, end yy MM dd, time group index, reserved. Dates are kept as yyyyMMdd.
    /// </summary>
    public class HolidayItem
    {
        public const int Length = 8;

        public HolidayItem()
        {
        }

        public HolidayItem(byte[] data, int offset)
        {
            start = (2000 + data[offset]) * 10000L + data[offset + 1] * 100 + data[offset + 2];
            end = (2000 + data[offset + 3]) * 10000L + data[offset + 4] * 100 + data[offset + 5];
            timeIndex = data[offset + 6];
        }

        public byte timeIndex { get; set; }
        /// <summary>TUNNEL_TIME_ID</summary>
        public int timeId { get; set; }
        public long start { get; set; }
        public long end { get; set; }

        public void fillData(DataRow row)
        {
            start = RowValue.Long(row, "START_DATE");
            end = RowValue.Long(row, "END_DATE");
            timeId = RowValue.Int(row, "TUNNEL_TIME_ID");
        }

        public void fillDt(Dictionary<int, TunnelTimeGroup> timeDic)
        {
            if (timeDic.TryGetValue(timeId, out TunnelTimeGroup g)) timeIndex = g.sid;
        }

        public void put(byte[] data, int offset)
        {
            data[offset] = (byte)(start / 10000 % 100); data[offset + 1] = (byte)(start / 100 % 100); data[offset + 2] = (byte)(start % 100);
            data[offset + 3] = (byte)(end / 10000 % 100); data[offset + 4] = (byte)(end / 100 % 100); data[offset + 5] = (byte)(end % 100);
            data[offset + 6] = timeIndex;
        }
    }
}
