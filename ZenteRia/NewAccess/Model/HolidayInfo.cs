/*
 * Builds a holiday set from a database row or from a 512-byte device record, and writes it back
 * through ToBytes. fillData loads only the ids; the items in itemsList are added separately.
 */
using System.Collections.Generic;
using System.Data;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>
    /// A TUNNEL_HOLIDAY row with its items. Device record, 512 bytes: 0 flag 0xA4, 1 item count,
    /// then up to 63 items of 8 bytes from byte 2, 511 checksum.
    /// </summary>
    public class HolidayInfo : IToBytes
    {
        public const int Length = 512;
        private const int MaxItems = 63;

        public HolidayInfo()
        {
        }

        public HolidayInfo(byte[] data)
        {
            // The count byte is capped at 63, because 2 + 63 × 8 = 506 fits before the checksum at
            // byte 511.
            for (int i = 0; i < data[1] && i < MaxItems; i++)
                itemsList.Add(new HolidayItem(data, 2 + i * HolidayItem.Length));
        }

        public int id { get; set; }
        public int tunnelId { get; set; }
        public byte sid { get; set; }
        public List<HolidayItem> itemsList { get; set; } = new List<HolidayItem>();

        public void fillData(DataRow row)
        {
            id = RowValue.Int(row, "HOLIDAY_ID");
            tunnelId = RowValue.Int(row, "TUNNEL_ID");
            sid = (byte)RowValue.Int(row, "HOLIDAY_SID");
        }

        public byte[] ToBytes()
        {
            var data = new byte[Length];
            data[0] = 0xA4;
            // Items past the 63rd are dropped, and the count byte always equals the number of
            // items written.
            int count = System.Math.Min(itemsList.Count, MaxItems);
            data[1] = (byte)count;
            for (int i = 0; i < count; i++) itemsList[i].put(data, 2 + i * HolidayItem.Length);
            data[Length - 1] = RowValue.CheckSum(data);
            return data;
        }
    }
}
