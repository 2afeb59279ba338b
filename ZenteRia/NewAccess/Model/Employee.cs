using System.Data;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>An EMPLOYEE row as the controllers know it: card number and finger template CRC.</summary>
    public class Employee
    {
        public int wi { get; set; }
        public string name { get; set; }
        public string deptName { get; set; }
        /// <summary>The employee number (NUM).</summary>
        public string employeeID { get; set; }
        public uint cardId { get; set; }
        public uint fingerId { get; set; }

        public void fillData(DataRow row)
        {
            wi = RowValue.Int(row, "WI");
            name = RowValue.Text(row, "NM");
            deptName = RowValue.Text(row, "DPT");
            employeeID = RowValue.Text(row, "NUM");
            cardId = (uint)RowValue.Long(row, "CARDID");
            fingerId = (uint)RowValue.Long(row, "FINGERID");
        }
    }
}
