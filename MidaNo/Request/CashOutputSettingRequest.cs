/*
 * Reads the cash-room output tunnel and duration for this controller from its access_dev row and
 * passes both, as bytes, to the native output command. If the device has no row, nothing is
 * written and zero is returned.
 */
using System.Linq;

namespace MidaNo.Request
{
    /// <summary>
    /// 设置四代加钞间输出
    /// </summary>
    public class CashOutputSettingRequest : FourGAccessDeviceRequestBase
    {
        public CashOutputSettingRequest(DeviceBase device) : base(device) { }
        public override string RequestName
        {
            get
            {
                return string.Format("四代更新加钞间特殊输出控制");
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            System.Data.DataTable _tabel= localDataBase.localRequestDataTable(string.Format("select * from access_dev where di={0} ",controller.di), null);
            if(_tabel != null&&_tabel.Rows.Count>0)
            {
                // Only the first row is used. Both columns must parse as integers or int.Parse
                // throws.
                int tunnel =int.Parse( _tabel.Rows[0]["cashOutPutTunnel"].ToString());
                int seconds =int.Parse( _tabel.Rows[0]["cashOutPutSecond"].ToString());
                return ImportDll.SetOutPutOpenDoor(buffer, (byte)tunnel, (byte)seconds);
            }
            return 0;
        }
    }
}
