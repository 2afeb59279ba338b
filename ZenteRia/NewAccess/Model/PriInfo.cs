/*
 * Converts a tunnel privilege between a joined database row and the 64-byte device record. The two
 * integers are stored big-endian and the text fields are zero-padded. The expiry travels as a hex
 * string of its six bytes. fillData also keeps database ids and flags that ToBytes does not write.
 * Bytes 35–62 of the record stay zero.
 */
using System;
using System.Data;
using System.Text;
using SysaniaCommon.Text;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>
    /// A tunnel privilege (TUNNEL_PRI joined with EMPLOYEE). Device record, 64 bytes: 0 flag 0xA2,
    /// 1 card (BE), 5 finger CRC (BE), 9 name (11), 20 password (4), 24 expiry (6, yy MM dd HH mm ss),
    /// 30 holiday index, 31 schedule index, 32 unlock type, 33 verify type, 34 combo flag, 63 checksum.
    /// </summary>
    public class PriInfo : IToBytes
    {
        public const int Length = 64;

        public PriInfo()
        {
        }

        public PriInfo(byte[] data)
        {
            cardNo = BitConverterExtend.ToUInt32_ByNetworkBytes(data, 1);
            fingerCrc = BitConverterExtend.ToUInt32_ByNetworkBytes(data, 5);
            // The name is read from a fixed 11-byte field. ToBytes cuts the name at 11 bytes, not
            // characters, so a long UTF-8 name loses its tail.
            name = Encoding.UTF8.GetString(data, 9, 11).TrimEnd('\0');
            password = Encoding.ASCII.GetString(data, 20, 4).TrimEnd('\0');
            // Gives two hex digits per byte, so the bytes 01 02 03 04 05 06 become "010203040506".
            expireDate = BitConverter.ToString(data, 24, 6).Replace("-", "");
            holidayIndex = data[30];
            ScheduleIndex = data[31];
            unlockType = data[32];
            verifyType = data[33];
            isCombo = data[34] != 0;
        }

        public int id { get; set; }
        public int wi { get; set; }
        public int tunnelId { get; set; }
        public byte tunnelIndex { get; set; }
        public uint cardNo { get; set; }
        public uint fingerCrc { get; set; }
        public string name { get; set; }
        public string password { get; set; }
        /// <summary>The 6 expiry bytes as hex text (stored as 0x… in EXPIRE_DATE).</summary>
        public string expireDate { get; set; } = "0";
        public int verifyType { get; set; }
        public int unlockType { get; set; }
        public byte ScheduleIndex { get; set; }
        public byte holidayIndex { get; set; }
        public int schudeleId { get; set; }
        public int holidayId { get; set; }
        public bool isCombo { get; set; }
        public int adminNumber { get; set; }
        /// <summary>AUTHORITY_FROM: 0 from the device, 1 added on the server (finger to copy), 2 finger copied.</summary>
        public int isAddOrUpload { get; set; }
        public bool fingerprintInDB { get; set; }
        /// <summary>The NetworkClient of the tunnel, set for the finger job.</summary>
        public object client { get; set; }
        public int devId { get; set; }

        public void fillData(DataRow row)
        {
            id = RowValue.Int(row, "PRI_ID");
            wi = RowValue.Int(row, "WI");
            tunnelId = RowValue.Int(row, "TUNNEL_ID");
            name = RowValue.Text(row, "NM");
            password = RowValue.Text(row, "PWD");
            cardNo = (uint)RowValue.Long(row, "CARDNO");
            fingerCrc = (uint)RowValue.Long(row, "FINGERID");
            // Formats with no padding, so 0x010203040506 becomes "10203040506". ToBytes parses the
            // string back as a number, so the lost leading zero has no effect.
            expireDate = RowValue.Long(row, "EXPIRE_DATE").ToString("X");
            verifyType = RowValue.Int(row, "VERIFY_TYPE");
            unlockType = RowValue.Int(row, "UNLOCK_TYPE");
            schudeleId = RowValue.Int(row, "TUNNEL_SCHEDULE_ID");
            holidayId = RowValue.Int(row, "TUNNEL_HOLIDAY_ID");
            ScheduleIndex = (byte)RowValue.Int(row, "SCHEDULE_SID");
            holidayIndex = (byte)RowValue.Int(row, "HOLIDAY_SID");
            isCombo = RowValue.Int(row, "ISCOMBO") != 0;
            adminNumber = RowValue.Int(row, "ADMIN_NUMBER");
            isAddOrUpload = RowValue.Int(row, "AUTHORITY_FROM");
        }

        public byte[] ToBytes()
        {
            var data = new byte[Length];
            data[0] = 0xA2;
            RowValue.PutBigEndian(data, 1, cardNo);
            RowValue.PutBigEndian(data, 5, fingerCrc);
            byte[] text = Encoding.UTF8.GetBytes(name ?? "");
            Array.Copy(text, 0, data, 9, Math.Min(11, text.Length));
            text = Encoding.ASCII.GetBytes(password ?? "");
            Array.Copy(text, 0, data, 20, Math.Min(4, text.Length));
            // An empty string counts as "0". On a little-endian machine, GetBytes of
            // 0x010203040506 gives 06 05 04 03 02 01 00 00. The loop below takes bytes 5 down to
            // 0, so bytes 24–29 hold 01 02 03 04 05 06. Hex longer than 16 digits makes the
            // conversion fail.
            byte[] expiry = BitConverter.GetBytes(Convert.ToUInt64(string.IsNullOrEmpty(expireDate) ? "0" : expireDate, 16));
            for (int i = 0; i < 6; i++) data[24 + i] = expiry[5 - i];
            data[30] = holidayIndex;
            data[31] = ScheduleIndex;
            data[32] = (byte)unlockType;
            data[33] = (byte)verifyType;
            data[34] = (byte)(isCombo ? 1 : 0);
            // The checksum is written last so that it covers every field set above.
            data[Length - 1] = RowValue.CheckSum(data);
            return data;
        }
    }
}
