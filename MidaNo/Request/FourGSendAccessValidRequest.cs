/*
 * Sends the access-disable setting to a 4G device. It reads the access column of this controller's
 * access_dev row and places it in the second byte of a four-byte block that starts with 0x5a. The
 * value is also kept in acesssValue before the native call writes the block.
 */
using System.Linq;

namespace MidaNo.Request
{
    /// <summary>
    /// 设置门禁禁用权限
    /// </summary>
    public class FourGSendAccessValidRequest : FourGAccessDeviceRequestBase
    {
        public FourGSendAccessValidRequest(DeviceBase device) : base(device) { }

        public override string RequestName
        {
            get
            {
                return "设置门禁禁用权限";
            }
        }

        /// <summary>
        /// 权限值
        /// </summary>
        public byte acesssValue { get; private set; }

        public override int SendRequest(byte[] buffer)
        {
            int result = 0;
            System.Data.DataTable valid = localDataBase.localRequestDataTable(string.Format("select access from access_dev where di={0}  ", controller.di), null);
            if (valid != null && valid.Rows.Count > 0)
            {
                // Bytes 2 and 3 stay zero; only the first two bytes are filled.
                byte[] access = new byte[4];
                access[0] = 0x5a;
                access[1] = byte.Parse(valid.Rows[0][0].ToString());
                this.acesssValue = access[1];
                result = ImportDll.setAccessValid(buffer, access);
            }
            // Zero when the device has no access_dev row.
            return result;
        }
    }
}
