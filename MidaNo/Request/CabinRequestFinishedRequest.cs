/*
 * Records the outcome of a remote data write in the local cabin_request table and sends nothing to
 * the device. The result code comes from the cabin device's finished flag and its error count.
 */
using SysaniaCommon;
using ZenteRia.Config;
using System.Linq;

namespace MidaNo.Request
{
    public class CabinRequestFinishedRequest : CabinDeviceRequestBase
    {//发送
        public CabinRequestFinishedRequest(DeviceBase device)
            : base(device)
        {
            NeedAnswerRequest = false;
        }

        public override string RequestName
        {
            get
            {
                return "远程烧写数据完成";
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            // Only rows with ack above 200 count as pending. With no such row, the table is left
            // untouched.
            var dt = localDataBase.localRequestDataTable(string.Format("select * from cabin_request where di={0} and ack>200", controller.di));
            if (dt.Rows.Count > 0)
            {
                AckType type = AckType.Success;
                // The order of checks matters: an unfinished device is ForceQuit whatever its
                // errors. A finished device with ErrorCount 5 gives SendDataFailed, and one with
                // ErrorCount 2 gives Success.
                if (!cabDevice.IsFinished)
                {
                    type = AckType.ForceQuit;
                }
                else if (cabDevice.ErrorCount > 3)
                {
                    type = AckType.SendDataFailed;
                }
                else if (cabDevice.ErrorCount < 0)
                {
                    type = AckType.RuntimeError;
                }
                localDataBase.localRequestOk(string.Format("update cabin_request set ack={0}  where di={1} ", (int)type, controller.di));
            }
            // This method never sets sendBackLength, so the inherited value is returned.
            return sendBackLength;
        }
    }
}
