/*
 * Converts a combo rule in both directions: from a database row, from a 256-byte device record,
 * and back to that record through ToBytes. Each list entry packs a card number and a finger CRC as
 * two big-endian 32-bit halves. These 8 bytes are held as a ulong so that put writes them back in
 * the same byte order. combo1 and combo2 come from employee wi lists looked up through the
 * employee service, and comboFix comes from stored hex.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>
    /// A TUNNEL_COMBO row (multi-person opening). Device record, 256 bytes: 0 flag 0xA8, 1 count,
    /// 2 type, 3 unlock type, 4 schedule index, 5 holiday index, then combo1, combo2 and comboFix,
    /// 10 entries of 8 bytes each from bytes 8, 88 and 168 (card BE + finger CRC BE, 0 = empty),
    /// 255 checksum. An entry is kept as the ulong of its 8 bytes read little-endian.
    /// </summary>
    public class ComboInfo : IToBytes
    {
        public const int Length = 256;
        private const int Entries = 10;

        public ComboInfo()
        {
        }

        /// <summary>
        /// No checksum check is done. The record must be at least 248 bytes long so that the third
        /// list can be read.
        /// </summary>
        public ComboInfo(byte[] data)
        {
            comboCount = data[1];
            comboType = data[2];
            unlockType = data[3];
            scheduleIndex = data[4];
            holidayIndex = data[5];
            combo1 = read(data, 8);
            combo2 = read(data, 88);
            comboFix = read(data, 168);
        }

        public int comboCount { get; set; }
        public int comboType { get; set; }
        public int unlockType { get; set; }
        public byte scheduleIndex { get; set; }
        public byte holidayIndex { get; set; }
        /// <summary>
        /// These database ids are kept next to the indices but are not written to the device
        /// record.
        /// </summary>
        public int schudeleId { get; set; }
        public int holidayId { get; set; }
        public IEnumerable<ulong> combo1 { get; set; } = new List<ulong>();
        public IEnumerable<ulong> combo2 { get; set; } = new List<ulong>();
        public IEnumerable<ulong> comboFix { get; set; } = new List<ulong>();

        /// <summary>COMBO1/COMBO2 hold "wi," lists, COMBOFIX the entries' hex; schedule and holiday sids come from the join.</summary>
        public void fillData(DataRow row)
        {
            comboCount = RowValue.Int(row, "COMBO_COUNT");
            comboType = RowValue.Int(row, "COMBO_TYPE");
            unlockType = RowValue.Int(row, "UNLOCK_TYPE");
            schudeleId = RowValue.Int(row, "TUNNEL_SCHEDULE_ID");
            holidayId = RowValue.Int(row, "TUNNEL_HOLIDAY_ID");
            scheduleIndex = (byte)RowValue.Int(row, "SCHEDULE_SID");
            holidayIndex = (byte)RowValue.Int(row, "HOLIDAY_SID");
            combo1 = byWi(RowValue.Text(row, "COMBO1"));
            combo2 = byWi(RowValue.Text(row, "COMBO2"));
            // Each comma-separated token must have 16 hex digits. Its bytes are taken in text
            // order, so "0000000100000002" is card 1 and finger CRC 2. A shorter token makes
            // Substring throw.
            comboFix = RowValue.Text(row, "COMBOFIX").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(hex => BitConverter.ToUInt64(Enumerable.Range(0, 8).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray(), 0)).ToList();
        }

        private static List<ulong> byWi(string wis)
        {
            var result = new List<ulong>();
            foreach (string wi in wis.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // A non-numeric wi makes int.Parse throw. An employee who is not found is skipped,
                // so the list can be shorter than the stored text.
                Employee emp = Service.AccessEmployeeService.Instance.getEmployeeByWi(int.Parse(wi));
                if (emp == null) continue;
                var entry = new byte[8];
                RowValue.PutBigEndian(entry, 0, emp.cardId);
                RowValue.PutBigEndian(entry, 4, emp.fingerId);
                result.Add(BitConverter.ToUInt64(entry, 0));
            }
            return result;
        }

        /// <summary>
        /// The three lists start at bytes 8, 88 and 168, and each has room for 10 entries of 8
        /// bytes. An all-zero entry means empty and is dropped, so gaps are closed up.
        /// </summary>
        private static List<ulong> read(byte[] data, int offset)
        {
            var result = new List<ulong>();
            for (int i = 0; i < Entries; i++)
            {
                ulong entry = BitConverter.ToUInt64(data, offset + i * 8);
                if (entry != 0) result.Add(entry);
            }
            return result;
        }

        private static void put(byte[] data, int offset, IEnumerable<ulong> entries)
        {
            int i = 0;
            // Take caps the list at 10 entries and drops the rest. Entries are written one after
            // another from the offset, and unused slots stay zero.
            foreach (ulong entry in entries.Take(Entries))
                Array.Copy(BitConverter.GetBytes(entry), 0, data, offset + 8 * i++, 8);
        }

        public byte[] ToBytes()
        {
            var data = new byte[Length];
            data[0] = 0xA8;
            data[1] = (byte)comboCount;
            data[2] = (byte)comboType;
            data[3] = (byte)unlockType;
            data[4] = scheduleIndex;
            data[5] = holidayIndex;
            put(data, 8, combo1);
            put(data, 88, combo2);
            put(data, 168, comboFix);
            // The checksum is computed last, after every field is written. Bytes 6, 7 and 248–254
            // stay zero.
            data[Length - 1] = RowValue.CheckSum(data);
            return data;
        }
    }
}
