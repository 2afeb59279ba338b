/*
 * Maps a finger row to its employee, its template bytes and a data type. Missing numeric columns
 * read as 0, and a missing or non-binary FD column reads as null.
 */
using System.Data;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>A ACCESS_FINGER_COPY row: an employee's finger template kept on the server.</summary>
    public class AccessFingerDataInfo
    {
        public uint fi { get; set; }
        public int wi { get; set; }
        public byte[] fd { get; set; }
        public int dataType { get; set; }

        public void fillData(DataRow row)
        {
            fi = (uint)RowValue.Long(row, "FI");
            wi = RowValue.Int(row, "WI");
            fd = row.Table.Columns.Contains("FD") ? row["FD"] as byte[] : null;
            dataType = RowValue.Int(row, "DATATYPE");
        }
    }
}
