using System;
using System.Data;
using System.Globalization;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>Column reads for the fillData of the models: a missing column or NULL gives 0 / "".</summary>
    internal static class RowValue
    {
        public static long Long(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column) || row[column] == DBNull.Value) return 0;
            return Convert.ToInt64(row[column], CultureInfo.InvariantCulture);
        }

        public static int Int(DataRow row, string column) => (int)Long(row, column);

        public static string Text(DataRow row, string column)
            => row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? row[column].ToString() : "";

        /// <summary>Low byte of the sum of data[0..len-2], stored in the record's last byte.</summary>
        public static byte CheckSum(byte[] data)
        {
            int sum = 0;
            for (int i = 0; i < data.Length - 1; i++) sum += data[i];
            return (byte)sum;
        }

        public static void PutBigEndian(byte[] data, int offset, uint value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        /// <summary>hhmmss as an integer (083000) from/to 3 bytes.</summary>
        public static int Time(byte[] data, int offset) => data[offset] * 10000 + data[offset + 1] * 100 + data[offset + 2];

        public static void PutTime(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value / 10000);
            data[offset + 1] = (byte)(value / 100 % 100);
            data[offset + 2] = (byte)(value % 100);
        }
    }
}
