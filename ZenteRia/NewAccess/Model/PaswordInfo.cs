/*
 * Converts a tunnel password between its database row and its 8-byte device form. The type is not
 * part of the bytes and is passed in by the caller.
 */
using System;
using System.Data;
using System.Text;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>A TUNNEL_PASSWORD row (type 1 public, 2 forced). Device form: 8 ASCII bytes, zero-padded.</summary>
    public class PaswordInfo : IToBytes
    {
        public const int Length = 8;

        public PaswordInfo()
        {
        }

        public PaswordInfo(int type)
        {
            pwdType = type;
            password = "";
        }

        public PaswordInfo(int type, byte[] data)
        {
            pwdType = type;
            // Reads at most 8 bytes and trims the trailing zero padding; a shorter array is read
            // in full.
            password = Encoding.ASCII.GetString(data, 0, Math.Min(Length, data.Length)).TrimEnd('\0');
        }

        public int pwdType { get; set; }
        public string password { get; set; }

        public void fillData(DataRow row)
        {
            pwdType = RowValue.Int(row, "PASSWORD_TYPE");
            password = RowValue.Text(row, "PWD");
        }

        public byte[] ToBytes()
        {
            var data = new byte[Length];
            byte[] text = Encoding.ASCII.GetBytes(password ?? "");
            // Longer passwords are cut to 8 bytes. Characters outside ASCII are encoded as '?'.
            Array.Copy(text, 0, data, 0, Math.Min(Length, text.Length));
            return data;
        }
    }
}
