/*
 * Defines packed records for N+1 card permissions, arbitrary multi-card groups, special actions
 * after verification, combined channel permissions, three-in-one combinations and IP intercom
 * settings. Every struct here except IPCamera overrides Equals to compare all of its fields, with
 * embedded arrays compared through StructHelper.ArrEq so null and empty arrays match. GetHashCode
 * returns one field that Equals also checks, or a constant, so equal values always hash alike.
 */
using System.Runtime.InteropServices;

namespace MidaNo
{
    /// <summary>
    /// N+1 卡权限
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NCARD
    {
        public byte CardsCount;
        public byte WorkTime;
        public long CardNum;
        public ushort TunnelEnable;
        /// <summary>
        /// Fifteen longs of eight bytes each are marshalled inline, 120 bytes in all.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public long[] Cards;

        public override bool Equals(object obj)
        {
            if (!(obj is NCARD))
                return false;
            var o = (NCARD)obj;
            // ArrEq treats null like an empty array, but not like fifteen zeros, so a null Cards
            // and new long[15] compare unequal.
            return CardsCount == o.CardsCount && WorkTime == o.WorkTime && CardNum == o.CardNum && TunnelEnable == o.TunnelEnable
                && StructHelper.ArrEq(Cards, o.Cards);
        }

        public override int GetHashCode()
        {
            // Equal records always share CardNum, so hashing it agrees with Equals.
            return CardNum.GetHashCode();
        }
    }

    /// <summary>
    /// 任意多卡组合
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NGROUP
    {
        public byte sid;
        public byte NCount;
        public byte CardsCount;
        public byte WorkTime;
        public ushort TunnelEnable;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public long[] Cards;

        public override bool Equals(object obj)
        {
            if (!(obj is NGROUP))
                return false;
            var o = (NGROUP)obj;
            return sid == o.sid && NCount == o.NCount && CardsCount == o.CardsCount && WorkTime == o.WorkTime
                && TunnelEnable == o.TunnelEnable && StructHelper.ArrEq(Cards, o.Cards);
        }

        public override int GetHashCode()
        {
            // sid is compared in Equals, so equal groups share this hash.
            return sid;
        }
    }

    /// <summary>
    /// 验证通过特殊操作
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ACCESSSEPCIAL
    {
        public byte doorType;
        public byte priType;
        public byte opertionType;
        public byte WorkTime;
        public short outputMS;
        /// <summary>
        /// Five Time1 entries of six bytes each are marshalled inline, 30 bytes in all. ArrEq
        /// compares them with default struct equality, field by field.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public Time1[] Times;

        public override bool Equals(object obj)
        {
            if (!(obj is ACCESSSEPCIAL))
                return false;
            var o = (ACCESSSEPCIAL)obj;
            return doorType == o.doorType && priType == o.priType && opertionType == o.opertionType && WorkTime == o.WorkTime
                && outputMS == o.outputMS && StructHelper.ArrEq(Times, o.Times);
        }

        public override int GetHashCode()
        {
            return doorType;
        }
    }

    /// <summary>
    /// 组合通道权限（ID卡、IC卡、指纹各 5 通道）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct COMBO_GROUP
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] id;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] ic;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] finger;

        public override bool Equals(object obj)
        {
            if (!(obj is COMBO_GROUP))
                return false;
            var o = (COMBO_GROUP)obj;
            return StructHelper.ArrEq(id, o.id) && StructHelper.ArrEq(ic, o.ic) && StructHelper.ArrEq(finger, o.finger);
        }

        public override int GetHashCode()
        {
            // A constant hash agrees with Equals for any array contents, since equal values always
            // get the same hash.
            return 0;
        }
    }

    /// <summary>
    /// 三合一组合（ID卡、指纹、IC卡）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Combo_Info
    {
        public long id;
        public long fingerId;
        public long icId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] tunnel;

        public override bool Equals(object obj)
        {
            if (!(obj is Combo_Info))
                return false;
            var o = (Combo_Info)obj;
            return id == o.id && fingerId == o.fingerId && icId == o.icId && StructHelper.ArrEq(tunnel, o.tunnel);
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        public override string ToString()
        {
            // A null tunnel prints as empty. For example, id 5, fingerId 0, icId 7 and tunnel
            // {1,0,1,0,0} give "id=5,fingerId=0,icId=7,tunnel=1,0,1,0,0".
            return string.Format("id={0},fingerId={1},icId={2},tunnel={3}", id, fingerId, icId, tunnel == null ? "" : string.Join(",", tunnel));
        }
    }

    /// <summary>
    /// IP 对讲设置，enable 为 0xA5 时启用
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IPCamera
    {
        /// <summary>
        /// No Equals override exists here, so comparisons use the default field-by-field struct
        /// equality.
        /// </summary>
        public byte tunnel;
        public byte mode;
        public byte timeout;
        public byte enable;
    }
}
