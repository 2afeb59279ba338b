// Stand-in for the maker's common library (outside code), written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SysaniaCommon.Text
{
    /// <summary>Tag and SQL scraping for the client protocol. Every lookup is case-insensitive and
    /// gives "" (never null) when nothing matches.</summary>
    public static class RegexPlus
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        /// <summary>Inner text of the first &lt;tagName&gt;...&lt;/tagName&gt; in text.</summary>
        public static string getRegexData(string tagName, string text)
        {
            string tag = Regex.Escape(tagName);
            Match m = Regex.Match(text ?? "", "<" + tag + ">(.*?)</" + tag + ">", Options);
            return m.Success ? m.Groups[1].Value : "";
        }

        /// <summary>Distinct names of the @parameters in sql, without the '@', skipping quoted literals.</summary>
        public static IEnumerable<string> getRegexParms(string sql)
        {
            var names = new List<string>();
            foreach (Match m in Regex.Matches(sql ?? "", @"'[^']*'|@([A-Za-z_]\w*)"))
                if (m.Groups[1].Success && !names.Contains(m.Groups[1].Value, StringComparer.OrdinalIgnoreCase))
                    names.Add(m.Groups[1].Value);
            return names;
        }

        /// <summary>The first match of pattern in text, trimmed.</summary>
        public static string getValueByRegText(string text, string pattern)
        {
            Match m = Regex.Match(text ?? "", pattern, Options);
            return m.Success ? m.Value.Trim() : "";
        }

        /// <summary>The text after the first whole word keyword (e.g. "where"), trimmed.</summary>
        public static string getTextAfterCondition(string text, string keyword)
        {
            Match m = Keyword(text, keyword);
            return m.Success ? text.Substring(m.Index + m.Length).Trim() : "";
        }

        /// <summary>The text before the first whole word keyword, trimmed; "" when keyword is absent.</summary>
        public static string getTextBeforeCondition(string text, string keyword)
        {
            Match m = Keyword(text, keyword);
            return m.Success ? text.Substring(0, m.Index).Trim() : "";
        }

        /// <summary>The content of the brackets right after keyword: "insert into T (a,b) values (1,'x')"
        /// gives "a,b" for T and "1,'x'" for values, and "" for T in "insert into T values (...)".</summary>
        public static string getTextInBracketsAfterCondtion(this string text, string keyword)
        {
            Match m = Regex.Match(text ?? "", @"\b" + Regex.Escape(keyword) + @"\s*\(((?:'[^']*'|[^')])*)\)", Options);
            return m.Success ? m.Groups[1].Value.Trim() : "";
        }

        /// <summary>Adds every KEY=VALUE of text to result (key as written, quotes taken off the value).</summary>
        public static void getKeyValueFromText(string text, Dictionary<string, string> result)
        {
            foreach (Match m in Regex.Matches(text ?? "", @"(\w+)\s*=\s*(?:'([^']*)'|([^\s,;()']+))"))
                result[m.Groups[1].Value] = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
        }

        private static Match Keyword(string text, string keyword)
            => Regex.Match(text ?? "", @"\b" + Regex.Escape(keyword) + @"\b", Options);
    }

    public static class TextUtils
    {
        /// <summary>Upper-case hex digits, no separators: {0x0A,0xFF} gives "0AFF".</summary>
        public static string ByteArrayToHexString(byte[] data) => data == null ? "" : BitConverter.ToString(data).Replace("-", "");
    }

    public static class BitConverterExtend
    {
        /// <summary>The 4 bytes at offset read big-endian (network order).</summary>
        public static uint ToUInt32_ByNetworkBytes(byte[] data, int offset)
            => (uint)data[offset] << 24 | (uint)data[offset + 1] << 16 | (uint)data[offset + 2] << 8 | data[offset + 3];
    }

    /// <summary>Little-endian numbers and a 6-byte binary time into frame buffers.</summary>
    public static class DataFillBytes
    {
        public static void fillUShort(byte[] buffer, ushort value, int offset)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
        }

        public static void fillUInt(byte[] buffer, uint value, int offset)
        {
            for (int i = 0; i < 4; i++) buffer[offset + i] = (byte)(value >> (8 * i));
        }

        /// <summary>Year-2000, month, day, hour, minute, second, one binary byte each.</summary>
        public static void fillDateTime(byte[] buffer, DateTime time, int offset = 0)
        {
            buffer[offset] = (byte)(time.Year % 100);
            buffer[offset + 1] = (byte)time.Month;
            buffer[offset + 2] = (byte)time.Day;
            buffer[offset + 3] = (byte)time.Hour;
            buffer[offset + 4] = (byte)time.Minute;
            buffer[offset + 5] = (byte)time.Second;
        }
    }
}
