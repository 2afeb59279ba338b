namespace ZenteRia.NewAccess.Model
{
    public enum NewAccessCRCEnumType
    {
        Pri,
        TimeGroup,
        /// <summary>Combos share the privilege table CRC (PRINUM).</summary>
        CrcComBo = Pri,
    }

    /// <summary>A table CRC reported by a controller, kept until the table upload it announces is stored.</summary>
    public class NewAccessCRC
    {
        public int tunnelId { get; set; }
        public byte tunnelIndex { get; set; }
        public byte[] CrcValues { get; set; }
        public NewAccessCRCEnumType crcType { get; set; }
    }
}
