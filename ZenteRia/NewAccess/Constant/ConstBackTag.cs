namespace ZenteRia.NewAccess.Constant
{
    public static class ConstBackTag
    {
        /// <summary>Frame header length; a frame is header + body + 4-byte CRC32.</summary>
        public const byte HEADERLENGTH = 31;
    }
}
