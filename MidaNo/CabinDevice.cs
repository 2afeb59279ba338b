/*
 * Represents a cabin device. The constructor sets its device type, and fillData runs the base row
 * loading and then parses five more byte columns; byte.Parse throws on blank or out-of-range text.
 */
using System.Data;

namespace MidaNo
{
    public class CabinDevice : DeviceBase
    {
        public CabinDevice()
        {
            deviceType = DeviceType.CabinDevice;
        }
        public byte nst { get; private set; }
        public byte nnd { get; private set; }
        public byte sot { get; private set; }
        public byte eot { get; private set; }
        public byte tot { get; private set; }
        public override void fillData(DataRow row)
        {
            base.fillData(row);
            nst = byte.Parse(row["nst"].ToString());
            nnd = byte.Parse(row["nnd"].ToString());
            sot = byte.Parse(row["sot"].ToString());
            eot = byte.Parse(row["eot"].ToString());
            tot = byte.Parse(row["tot"].ToString());
        }
        public int ErrorCount { get; set; }
        public bool IsFinished { get; set; }
        public byte[] Data { get; set; }
    }
}
