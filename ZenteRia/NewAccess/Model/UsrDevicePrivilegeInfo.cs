/*
 * Carries one row that ties an operator to a device; fillData copies four integer columns into the
 * properties.
 */
using System.Data;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>A USR_DEVICE_PRIVILEGE row: which operator may work a device.</summary>
    public class UsrDevicePrivilegeInfo
    {
        public int udi { get; set; }
        public int ui { get; set; }
        public int di { get; set; }
        public int state { get; set; }

        public void fillData(DataRow row)
        {
            udi = RowValue.Int(row, "UDI");
            // ui is filled from the USRID column, the only field whose column name differs from
            // its own.
            ui = RowValue.Int(row, "USRID");
            di = RowValue.Int(row, "DI");
            state = RowValue.Int(row, "STATE");
        }
    }
}
