/*
 * Clears permission data on a 4G access device. SendRequest reads the device's row from access_dev
 * and builds a five-byte flag array, one flag per slot. It then hands the caller's buffer and the
 * flags to ImportDll.Clear4GAccessDeviceInfo and returns that call's result.
 */
using MidaNo.Request;
using System.Linq;

namespace MidaNo.ControllerRequest.AccessDevice.FourG
{
    public class ClearDeviceInfoRequest : FourGAccessDeviceRequestBase
    {
        public ClearDeviceInfoRequest(DeviceBase device)
            : base(device)
        {

        }

        public byte[] tuunel { get; private set; }

        public override int requestTimeOut
        {
            get
            {
                return 1;
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            // requestTimes is reset to 1 every time this request is sent.
            requestTimes = 1;
            var dts = NormeTec.DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from access_dev where di={0}", controller.di));
            // The row is used only when its first column holds a non-blank value; a missing table,
            // no row or a blank first column falls through to return 0.
            if (dts != null && dts.Rows.Count > 0 && dts.Rows[0][0] != null && !string.IsNullOrWhiteSpace(dts.Rows[0][0].ToString()))
            {
                tuunel = new byte[5];

                // Slot N's flag is 1 only when fiN equals the 公安联网 code and fN is above zero. For
                // example, that code in fi1 with f1 = 3 gives tuunel[0] = 1, while f1 = 0 gives 0.
                // byte.Parse throws on any non-numeric or over-255 value in these columns.
                tuunel[0] = (byte)((byte.Parse(dts.Rows[0]["fi1"].ToString()) == (byte)SubControllerType.公安联网 && byte.Parse(dts.Rows[0]["f1"].ToString()) > 0) ? 1 : 0);
                tuunel[1] = (byte)((byte.Parse(dts.Rows[0]["fi2"].ToString()) == (byte)SubControllerType.公安联网 && byte.Parse(dts.Rows[0]["f2"].ToString()) > 0) ? 1 : 0);
                tuunel[2] = (byte)((byte.Parse(dts.Rows[0]["fi3"].ToString()) == (byte)SubControllerType.公安联网 && byte.Parse(dts.Rows[0]["f3"].ToString()) > 0) ? 1 : 0);
                tuunel[3] = (byte)((byte.Parse(dts.Rows[0]["fi4"].ToString()) == (byte)SubControllerType.公安联网 && byte.Parse(dts.Rows[0]["f4"].ToString()) > 0) ? 1 : 0);
                tuunel[4] = (byte)((byte.Parse(dts.Rows[0]["fi5"].ToString()) == (byte)SubControllerType.公安联网 && byte.Parse(dts.Rows[0]["f5"].ToString()) > 0) ? 1 : 0);

                return ImportDll.Clear4GAccessDeviceInfo(buffer, tuunel);
            }
            // Returns 0 when no usable device row was found, so nothing is written into the
            // buffer.
            return 0;
        }

        public override string RequestName
        {
            get { return "4代联网设备清除所有权限信息"; }
        }
    }
}
