// Stand-in for the maker's common library (outside code), written from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace SysaniaCommon
{
    public static class CommonHandler
    {
        private const string LongFormat = "yyyyMMddHHmmss";

        public static bool intToBool(int value) => value != 0;

        /// <summary>The time as the decimal digits yyyyMMddHHmmss (DB columns tm/etm/addtime, package etm).</summary>
        public static long DateTimeTolong(DateTime time) => long.Parse(DateTimeToLongString(time), CultureInfo.InvariantCulture);

        public static string DateTimeToLongString(DateTime time) => time.ToString(LongFormat, CultureInfo.InvariantCulture);

        /// <summary>Parses yyyyMMddHHmmss digits; throws on anything else.</summary>
        public static DateTime longToDateTime(string digits) => DateTime.ParseExact(digits.Trim(), LongFormat, CultureInfo.InvariantCulture);
    }

    /// <summary>Enum members to and from their [Description] text (the name when there is none).</summary>
    public static class EnumToString
    {
        public static string GetName<T>(this T value) where T : struct
        {
            FieldInfo field = typeof(T).GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }

        /// <summary>The member whose Description (or name) is text, boxed; throws when none matches.</summary>
        public static object GetValue(Type enumType, string text)
        {
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.GetCustomAttribute<DescriptionAttribute>()?.Description == text || field.Name == text)
                    return field.GetValue(null);
            }
            throw new ArgumentException(string.Format("{0} has no member \"{1}\"", enumType.Name, text));
        }
    }

    public static class EncodeAndDecode
    {
        /// <summary>MD5 of the UTF-8 text as 32 lower-case hex digits.</summary>
        public static string createMD5(string text)
        {
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")).Select(b => b.ToString("x2")));
        }

        /// <summary>Binary to text for XML bodies (BLOB columns, photos): Base64, which needs no escaping.</summary>
        public static string uuencode(byte[] data) => data == null ? "" : Convert.ToBase64String(data);

        public static byte[] uudecode(string text) => string.IsNullOrWhiteSpace(text) ? new byte[0] : Convert.FromBase64String(text.Trim());
    }

    /// <summary>Standard CRC-32 (IEEE 802.3, reflected 0xEDB88320, init and final xor 0xFFFFFFFF).</summary>
    public static class CRC32
    {
        private static readonly uint[] Table = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        public static uint GetCRC32Str(byte[] data, int offset, int count)
        {
            uint crc = 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++) crc = Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }
    }

    /// <summary>An error that must not end the program.</summary>
    public class SysaniaExceptionNotExit : Exception
    {
        public SysaniaExceptionNotExit(string message) : base(message) { }
    }

    /// <summary>
    /// Request/ack states stored in the ack columns (cht, cabin_request, accesstunnel_request, ...)
    /// and compared with device reply codes. The tree fixes: 255 = new/waiting, 254 = sent, above
    /// 200 = still running, 6 = "channel offline" in finger replies, result > ACK_OK = failure.
    /// </summary>
    public enum AckType
    {
        ACK_OK = 0,
        Success = 0,
        操作成功 = 0,
        PACKEDATA = 1,
        内部通讯失败 = 2,
        Error = 3,
        ForceQuit = 4,
        SendDataFailed = 5,
        RuntimeError = 7,
        EXIT = 8,
        StartSend = 254,
        Wait = 255,
        NEW_REQUEST = 255,
    }

    public static class DataTableExtension
    {
        /// <summary>One T per row (never null). T is filled by its fillData(DataRow) when it has one,
        /// otherwise column by column into public properties/fields of the same name (case and '_' ignored).</summary>
        public static List<T> list<T>(this DataTable dt)
        {
            var result = new List<T>();
            if (dt != null)
                foreach (DataRow row in dt.Rows) result.Add(Fill<T>(row));
            return result;
        }

        /// <summary>The first row as T, or default when there is none.</summary>
        public static T get<T>(this DataTable dt) => dt.hasRows() ? Fill<T>(dt.Rows[0]) : default(T);

        public static bool hasRows(this DataTable dt) => dt != null && dt.Rows.Count > 0;

        public static int intValue(this DataRow row, string column)
            => row[column] == DBNull.Value ? 0 : Convert.ToInt32(row[column], CultureInfo.InvariantCulture);

        private static T Fill<T>(DataRow row)
        {
            object item = Activator.CreateInstance(typeof(T), true);
            MethodInfo fillData = typeof(T).GetMethod("fillData", new[] { typeof(DataRow) });
            if (fillData != null)
            {
                fillData.Invoke(item, new object[] { row });
                return (T)item;
            }
            MemberInfo[] members = typeof(T).GetMembers(BindingFlags.Public | BindingFlags.Instance);
            foreach (DataColumn column in row.Table.Columns)
            {
                object value = row[column];
                if (value == DBNull.Value) continue;
                string name = Plain(column.ColumnName);
                foreach (MemberInfo member in members)
                {
                    if (Plain(member.Name) != name) continue;
                    if (member is PropertyInfo p && p.CanWrite && p.GetIndexParameters().Length == 0)
                        p.SetValue(item, To(value, p.PropertyType));
                    else if (member is FieldInfo f && !f.IsInitOnly)
                        f.SetValue(item, To(value, f.FieldType));
                    else continue;
                    break;
                }
            }
            return (T)item;
        }

        private static string Plain(string name) => name.Replace("_", "").ToLowerInvariant();

        private static object To(object value, Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsInstanceOfType(value)) return value;
            if (t.IsEnum) return Enum.ToObject(t, Convert.ChangeType(value, Enum.GetUnderlyingType(t), CultureInfo.InvariantCulture));
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }
    }

    public static class TypeExtension
    {
        /// <summary>True for simple value types: primitives, enums, string, decimal, date/time, Guid and their Nullable forms.</summary>
        public static bool IsFundamental(this Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid);
        }
    }
}
