/*
 * Holds up to four daily periods with an unlock type for each, as decimal hhmmss integers. It
 * converts them from a database row or a 32-byte device record, and back through groupBytes. The
 * class does not implement IToBytes itself. sameGroup compares only the periods and unlock types,
 * not the id.
 */
using System.Data;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>
    /// An N_Timegroup row. Device record, 32 bytes: 0 flag 0xA3, then 4 periods of 7 bytes
    /// (start hh mm ss, end hh mm ss, unlock type) from byte 1, 31 checksum.
    /// </summary>
    public class TimeGroup
    {
        public const int Length = 32;

        public TimeGroup()
        {
        }

        public TimeGroup(byte[] data)
        {
            // RowValue.Time reads each hh mm ss byte triple as hhmmss, so the bytes 08 1E 00 give
            // 83000.
            time1Start = RowValue.Time(data, 1); time1End = RowValue.Time(data, 4); unlockType1 = data[7];
            time2Start = RowValue.Time(data, 8); time2End = RowValue.Time(data, 11); unlockType2 = data[14];
            time3Start = RowValue.Time(data, 15); time3End = RowValue.Time(data, 18); unlockType3 = data[21];
            time4Start = RowValue.Time(data, 22); time4End = RowValue.Time(data, 25); unlockType4 = data[28];
        }

        public int id { get; set; }
        public int time1Start { get; set; }
        public int time1End { get; set; }
        public int time2Start { get; set; }
        public int time2End { get; set; }
        public int time3Start { get; set; }
        public int time3End { get; set; }
        public int time4Start { get; set; }
        public int time4End { get; set; }
        public int unlockType1 { get; set; }
        public int unlockType2 { get; set; }
        public int unlockType3 { get; set; }
        public int unlockType4 { get; set; }

        /// <summary>
        /// Virtual, so a derived type can read more columns from the same row.
        /// </summary>
        public virtual void fillData(DataRow row)
        {
            id = RowValue.Int(row, "TIME_ID");
            time1Start = RowValue.Int(row, "START1"); time1End = RowValue.Int(row, "END1");
            time2Start = RowValue.Int(row, "START2"); time2End = RowValue.Int(row, "END2");
            time3Start = RowValue.Int(row, "START3"); time3End = RowValue.Int(row, "END3");
            time4Start = RowValue.Int(row, "START4"); time4End = RowValue.Int(row, "END4");
            unlockType1 = RowValue.Int(row, "UNLOCK_TYPE1"); unlockType2 = RowValue.Int(row, "UNLOCK_TYPE2");
            unlockType3 = RowValue.Int(row, "UNLOCK_TYPE3"); unlockType4 = RowValue.Int(row, "UNLOCK_TYPE4");
        }

        /// <summary>Same periods and unlock types.</summary>
        public bool sameGroup(TimeGroup other)
        {
            // A null other gives false. Two groups with different ids but the same periods count
            // as the same.
            return other != null
                && time1Start == other.time1Start && time1End == other.time1End && unlockType1 == other.unlockType1
                && time2Start == other.time2Start && time2End == other.time2End && unlockType2 == other.unlockType2
                && time3Start == other.time3Start && time3End == other.time3End && unlockType3 == other.unlockType3
                && time4Start == other.time4Start && time4End == other.time4End && unlockType4 == other.unlockType4;
        }

        /// <summary>
        /// Protected, so derived types build their record from it. PutTime splits 83000 into 8, 30
        /// and 0. Bytes 29 and 30 stay zero, and the checksum goes last.
        /// </summary>
        protected byte[] groupBytes()
        {
            var data = new byte[Length];
            data[0] = 0xA3;
            RowValue.PutTime(data, 1, time1Start); RowValue.PutTime(data, 4, time1End); data[7] = (byte)unlockType1;
            RowValue.PutTime(data, 8, time2Start); RowValue.PutTime(data, 11, time2End); data[14] = (byte)unlockType2;
            RowValue.PutTime(data, 15, time3Start); RowValue.PutTime(data, 18, time3End); data[21] = (byte)unlockType3;
            RowValue.PutTime(data, 22, time4Start); RowValue.PutTime(data, 25, time4End); data[28] = (byte)unlockType4;
            data[Length - 1] = RowValue.CheckSum(data);
            return data;
        }
    }
}
