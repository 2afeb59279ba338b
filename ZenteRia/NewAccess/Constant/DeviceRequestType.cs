namespace ZenteRia.NewAccess.Constant
{
    /// <summary>
    /// T_TUNNEL_REQUEST.REQUEST_TYPE. 1..5 are set by the TUNNEL_PRI/COMBO/TIME/HOLIDAY/SCHEDULE
    /// triggers; the MidaNo factories name the same kinds Privilege, Combination, Real,
    /// NonRealTime and ScheduleAndText.
    /// </summary>
    public enum DeviceRequestType : byte
    {
        USER_PRI = 1,
        PRI = USER_PRI,
        Privilege = USER_PRI,
        COMBO = 2,
        Combination = COMBO,
        TIME_GROUPE = 3,
        Time = TIME_GROUPE,
        Real = TIME_GROUPE,
        HOLLIDAY = 4,
        Holiday = HOLLIDAY,
        NonRealTime = HOLLIDAY,
        SCHEDULE = 5,
        Schedule = SCHEDULE,
        ScheduleAndText = SCHEDULE,
        CRC = 6,
        DEL_ALL_AUTH = 7,
        DEL_ALL_SCHE = 8,
        DEL_ALL_HOLI = 9,
        DEL_ALL_COMB = 10,
        TunnelInfoSync = 11,
        AccessTunnel = 12,
    }
}
