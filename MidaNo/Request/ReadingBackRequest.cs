/*
 * Asks the device to send its configuration back, but only while this controller has an
 * Access_request row with ri 1 still at ack 254. Otherwise it sends nothing and sets requestTimes
 * to zero.
 */
using System.Linq;
using System.Data;
namespace MidaNo.Request
{
    /// <summary>
    /// 回读配置
    /// </summary>
    public class ReadingBackRequest : AccessDeviceRequestBase
    {
        public ReadingBackRequest(DeviceBase device)
            : base(device)
        {
            NeedAnswerRequest = false;
        }

        public override string RequestName
        {
            get { return "回读配置"; }
        }

        public override int SendRequest(byte[] buffer)
        {
            // Placeholder order matters here: placeholder 2 is ri (1) and placeholder 1 is ack
            // (254).
            DataTable dtSend = localDataBase.localRequestDataTable(string.Format("select * from Access_request where di={0} and ri={2} and ack={1} "
                , controller.di, (byte)254, (byte)1), null);
            if (dtSend.Rows.Count > 0)
            {
                sendBackLength = ImportDll.SendDeviceReadCommand(buffer);
            }
            else
            {
                requestTimes = 0;
            }
            return sendBackLength;

        }
    }
}
