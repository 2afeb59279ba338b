/*
 * Shared array comparison used by the structs' Equals overrides.
 */
using System.Collections.Generic;
using System.Linq;

namespace MidaNo
{
    internal static class StructHelper
    {
        /// <summary>
        /// 数组逐项比较，null 与空数组相同
        /// </summary>
        public static bool ArrEq<T>(IEnumerable<T> a, IEnumerable<T> b)
        {
            // For example, null and an empty array give true, while {1,2} and {1,2,0} give false.
            return (a ?? Enumerable.Empty<T>()).SequenceEqual(b ?? Enumerable.Empty<T>());
        }
    }
}
