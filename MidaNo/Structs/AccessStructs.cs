/*
 * Defines packed structs for access-control records: card permissions, multi-card groups, time
 * groups and rolling-door time groups. Their sequential layout and MarshalAs attributes fix the
 * byte layout used in marshalling. CARD_INFO_V4 and MULTICARD also turn themselves into SQL insert
 * statements for a device id di. Each Equals compares the fields that decide whether a record
 * changed, and compares embedded arrays through StructHelper.ArrEq so that null and empty arrays
 * match. GetHashCode uses one key field that Equals also compares, so equal values always hash
 * alike.
 */
using System.Runtime.InteropServices;

namespace MidaNo
{
    /// <summary>
    /// 时段（时:分 - 时:分），无效时段的小时为 255
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Time
    {
        /// <summary>
        /// TIMEGROUP.IsValidGroup tests only StartHour, so a slot counts as used whenever StartHour
        /// is not 255, whatever the other three bytes hold.
        /// </summary>
        public byte StartHour;
        public byte StartMinute;
        public byte EndHour;
        public byte EndMinute;
    }

    /// <summary>
    /// 带秒的时段
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Time1
    {
        public byte StartHour;
        public byte StartMinute;
        public byte StartSecond;
        public byte EndHour;
        public byte EndMinute;
        public byte EndSecond;
    }

    /// <summary>
    /// 个人权限
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct CARD_INFO_V4
    {
        public long CardNum;
        /// <summary>
        /// ByValTStr with SizeConst 17 marshals as a fixed 17-byte ANSI buffer that includes the
        /// terminator, so at most 16 characters survive marshalling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
        public string Password;
        public ushort Year;
        public byte Month;
        public byte Day;
        public byte Hour;
        public byte WorkTime;
        public byte Right1;
        public byte Right2;
        public byte Right3;
        public byte Right4;
        public byte Right5;
        public byte Losted;
        public byte CenterVerify;
        public byte Deleted;

        /// <summary>
        /// Because CARD_INFO_V4 is a struct, calling this on a copy, such as a List indexer result,
        /// leaves the stored element unchanged.
        /// </summary>
        public void setDelete()
        {
            Deleted = 1;
        }

        /// <summary>
        /// A null Password becomes an empty string and single quotes are doubled so it stays inside
        /// its quoted literal. The expiry fields are packed as decimal digits YYYYMMDDHH into ut:
        /// Month 7, Day 15 and Hour 9 add 70000 + 1500 + 9 = 71509 after Year * 1000000.
        /// </summary>
        public string TempinfoToInsertIntoDatabase(int di)
        {
            return string.Format("insert into t_accesspri(di,id,psw,ut,ti,lst,rt1,rt2,rt3,rt4,rt5,centerconfirm,deleted) values({0},{1},'{2}',{3},{4},{5},{6},{7},{8},{9},{10},{11},{12})",
                di, CardNum, (Password ?? "").Replace("'", "''"), Year * 1000000 + Month * 10000 + Day * 100 + Hour, WorkTime, Losted,
                Right1, Right2, Right3, Right4, Right5, CenterVerify, Deleted);
        }

        /// <summary>
        /// 比较卡号、密码、有效期、时段、权限与挂失，不比较中心验证与删除标志
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is CARD_INFO_V4))
                return false;
            var o = (CARD_INFO_V4)obj;
            // Null and empty passwords compare equal, which matches how the SQL text treats them.
            return CardNum == o.CardNum && (Password ?? "") == (o.Password ?? "") && Year == o.Year && Month == o.Month && Day == o.Day
                && Hour == o.Hour && WorkTime == o.WorkTime && Right1 == o.Right1 && Right2 == o.Right2 && Right3 == o.Right3
                && Right4 == o.Right4 && Right5 == o.Right5 && Losted == o.Losted;
        }

        /// <summary>
        /// Equal cards always share CardNum, so hashing it alone agrees with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return CardNum.GetHashCode();
        }
    }

    /// <summary>
    /// 多卡组合权限
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MULTICARD
    {
        public byte Num;
        public byte Position;
        public byte Right1;
        public byte Right2;
        public byte Right3;
        public byte Right4;
        public byte Right5;
        /// <summary>
        /// Usable is written as the enable column, but Equals leaves it out, so disabling a group
        /// does not make it compare as changed.
        /// </summary>
        public byte Usable;
        public byte WorkTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public long[] Cards;

        /// <summary>
        /// This sets the flag in place, so it has no effect when called on a copy of the struct.
        /// </summary>
        public void disable()
        {
            Usable = 0;
        }

        public string getInsertIntoTempPriGroupCommand(int di)
        {
            // A null Cards array becomes five -1 entries so that all five id columns get a value.
            // An array shorter than five throws IndexOutOfRangeException at the first missing
            // index.
            long[] c = Cards ?? new long[] { -1, -1, -1, -1, -1 };
            return string.Format("insert into t_priGroup(di,mi,rt1,rt2,rt3,rt4,rt5,ti,id1,id2,id3,id4,id5,enable) values({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13})",
                di, Num, Right1, Right2, Right3, Right4, Right5, WorkTime, c[0], c[1], c[2], c[3], c[4], Usable);
        }

        /// <summary>
        /// 比较编号、权限、时段与卡号，不比较启用标志
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is MULTICARD))
                return false;
            var o = (MULTICARD)obj;
            return Num == o.Num && Position == o.Position && Right1 == o.Right1 && Right2 == o.Right2 && Right3 == o.Right3
                && Right4 == o.Right4 && Right5 == o.Right5 && WorkTime == o.WorkTime && StructHelper.ArrEq(Cards, o.Cards);
        }

        /// <summary>
        /// Num is part of Equals, so equal groups always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Num;
        }
    }

    /// <summary>
    /// 时段组（6 个时段）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TIMEGROUP
    {
        public byte Num;
        public byte Position;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public Time[] Times;

        /// <summary>
        /// 含有至少一个有效时段
        /// </summary>
        public bool IsValidGroup()
        {
            // Returns false for a null array or when every slot has StartHour 255. For example,
            // slot 0 at 255 and slot 1 with StartHour 8 gives true.
            if (Times != null)
            {
                foreach (var t in Times)
                {
                    if (t.StartHour != 255)
                        return true;
                }
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TIMEGROUP))
                return false;
            var o = (TIMEGROUP)obj;
            // Time has no Equals override, so ArrEq compares slots with the default field-by-field
            // struct equality.
            return Num == o.Num && Position == o.Position && StructHelper.ArrEq(Times, o.Times);
        }

        public override int GetHashCode()
        {
            return Num;
        }
    }

    /// <summary>
    /// 卷帘门时段
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JLMTIMEGROUP
    {
        public byte Num;
        public byte Enable;
        public byte Year;
        public byte Month;
        public byte Day;
        public byte Hour;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Time[] Times;

        /// <summary>
        /// Unlike MULTICARD, Enable takes part in the comparison, so toggling it counts as a
        /// change.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is JLMTIMEGROUP))
                return false;
            var o = (JLMTIMEGROUP)obj;
            return Num == o.Num && Enable == o.Enable && Year == o.Year && Month == o.Month && Day == o.Day && Hour == o.Hour
                && StructHelper.ArrEq(Times, o.Times);
        }

        public override int GetHashCode()
        {
            return Num;
        }
    }
}
