/*
 * Converts a weekly schedule between a database row and its 16-byte device record. Order matters:
 * fillData loads the TUNNEL_TIME_IDs, fillDt turns them into the tunnel's time group indices, and
 * only then does ToBytes have indices to send.
 */
using System.Collections.Generic;
using System.Data;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>
    /// A TUNNEL_SCHEDULE row: the time group of each weekday. Device record, 16 bytes: 0 flag 0xA5,
    /// 1..7 time group index Monday..Sunday, 15 checksum.
    /// </summary>
    public class ScheduleInfo : IToBytes
    {
        public const int Length = 16;

        public ScheduleInfo()
        {
        }

        /// <summary>
        /// Only the weekday indices are read. The ids stay 0, and the checksum is not checked.
        /// </summary>
        public ScheduleInfo(byte[] data)
        {
            dt1 = data[1]; dt2 = data[2]; dt3 = data[3]; dt4 = data[4]; dt5 = data[5]; dt6 = data[6]; dt7 = data[7];
        }

        public int id { get; set; }
        public byte sid { get; set; }
        public byte dt1 { get; set; }
        public byte dt2 { get; set; }
        public byte dt3 { get; set; }
        public byte dt4 { get; set; }
        public byte dt5 { get; set; }
        public byte dt6 { get; set; }
        public byte dt7 { get; set; }
        /// <summary>TUNNEL_TIME_ID of each weekday.</summary>
        public int t1 { get; set; }
        public int t2 { get; set; }
        public int t3 { get; set; }
        public int t4 { get; set; }
        public int t5 { get; set; }
        public int t6 { get; set; }
        public int t7 { get; set; }

        public void fillData(DataRow row)
        {
            id = RowValue.Int(row, "SCHEDULE_ID");
            sid = (byte)RowValue.Int(row, "SCHEDULE_SID");
            t1 = RowValue.Int(row, "TUNNEL_TIME_ID1"); t2 = RowValue.Int(row, "TUNNEL_TIME_ID2");
            t3 = RowValue.Int(row, "TUNNEL_TIME_ID3"); t4 = RowValue.Int(row, "TUNNEL_TIME_ID4");
            t5 = RowValue.Int(row, "TUNNEL_TIME_ID5"); t6 = RowValue.Int(row, "TUNNEL_TIME_ID6");
            t7 = RowValue.Int(row, "TUNNEL_TIME_ID7");
        }

        /// <summary>Turns the TUNNEL_TIME_IDs into the tunnel's time group indices (keyed by TUNNEL_TIME_ID).</summary>
        public void fillDt(Dictionary<int, TunnelTimeGroup> timeDic)
        {
            dt1 = index(timeDic, t1); dt2 = index(timeDic, t2); dt3 = index(timeDic, t3); dt4 = index(timeDic, t4);
            dt5 = index(timeDic, t5); dt6 = index(timeDic, t6); dt7 = index(timeDic, t7);
        }

        /// <summary>
        /// An id that is not in the dictionary gives index 0. For example, t3 = 12 with
        /// timeDic[12].sid = 4 makes dt3 equal 4.
        /// </summary>
        private static byte index(Dictionary<int, TunnelTimeGroup> timeDic, int id)
            => timeDic.TryGetValue(id, out TunnelTimeGroup g) ? g.sid : (byte)0;

        public byte[] ToBytes()
        {
            var data = new byte[Length];
            data[0] = 0xA5;
            // Bytes 8–14 stay zero, and the checksum over bytes 0–14 goes in byte 15.
            data[1] = dt1; data[2] = dt2; data[3] = dt3; data[4] = dt4; data[5] = dt5; data[6] = dt6; data[7] = dt7;
            data[Length - 1] = RowValue.CheckSum(data);
            return data;
        }
    }
}
