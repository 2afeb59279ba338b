/*
 * Sends finger-template commands for one tunnel of an access device, taken from the
 * t_fingerrequest queue table. Each SendRequest takes the oldest row for this device and tunnel
 * that is still at ack 255. For download and delete commands it first loads the stored template
 * into the device object, then writes the native command. The row's ack becomes 254 after a send
 * and 0x67 when the template check fails. If the native call writes nothing, the row stays at 255
 * and the request is queued again. lastri remembers the row last taken so resultFailedAndReset can
 * put it back.
 */
using System.Linq;
using MidaNo.Request;

namespace MidaNo.Request
{
    /// <summary>
    /// 指纹请求 数据包实现
    /// </summary>
    public class FingerRequest : AccessDeviceRequestBase
    {
        /// <summary>
        /// ri of the row picked by the last SendRequest; zero until a row has been picked.
        /// </summary>
        private int lastri;

        public FingerRequest(DeviceBase device, int tun)
            : base(device)
        {
            NeedAnswerRequest = false;
            Tunnel = tun;
        }

        /// <summary>
        /// 指纹请求通道
        /// </summary>
        public int Tunnel { get; private set; }

        public override int requestTimeOut
        {
            get
            {
                return 45;
            }
        }

        public override string RequestName
        {
            get { return "指纹请求"; }
        }

        /// <summary>
        /// 取消录入
        /// </summary>
        public void resultFailedAndReset()
        {
            // Setting ack back to 255 makes the row match SendRequest's query again, so a later
            // send picks it up.
            localDataBase.localRequestDataTable(string.Format("update t_fingerrequest set  ack={1} where ri={0}  ", lastri, 255), null);
        }

        public override int SendRequest(byte[] buffer)
        {
            // Rows are taken oldest first by ri, and only ack 255 counts as pending.
            System.Data.DataTable dt = localDataBase.localRequestDataTable(string.Format("select * from t_fingerrequest where di={0} and ti={1} and ack={2} order by ri asc", controller.di, Tunnel, 255), null);
            if (dt != null && dt.Rows.Count > 0)
            {
                int ri = int.Parse(dt.Rows[0]["ri"].ToString());
                lastri = ri;
                MidaNo.FingerControlType type = (MidaNo.FingerControlType)byte.Parse(dt.Rows[0]["ci"].ToString());
                // 0xAA is the person id used when the wi column is empty; ti falls back to 0xAA in
                // the same way.
                int id = 0xAA;
                if (!string.IsNullOrWhiteSpace(dt.Rows[0]["wi"].ToString()))
                {

                    id = int.Parse(dt.Rows[0]["wi"].ToString());
                }
                byte fi = 0, ti = 0xaa;
                if (!string.IsNullOrWhiteSpace(dt.Rows[0]["ti"].ToString()))
                {
                    ti = byte.Parse(dt.Rows[0]["ti"].ToString());
                }
                // fi is read only when wi is present; otherwise it stays 0.
                if (!string.IsNullOrWhiteSpace(dt.Rows[0]["wi"].ToString()))
                {
                    fi = byte.Parse(dt.Rows[0]["fi"].ToString());
                }
                SysaniaCommon.Logger.Debug(string.Format("{0}:指纹请求，{1}, 人员：{2}，手指：{3},通道：{4},请求序列：{5}", controller.deviceName, SysaniaCommon.EnumToString.GetName(type), id, fi, ti, ri));
                // Only download and delete commands need the template lookup. When the lookup
                // fails, the row is marked 0x67 and nothing is sent.
                if (type == FingerControlType.DownloadFinger || type == FingerControlType.DeleteFingerData)
                {
                    if (!addFingerDataToCurrentDevice(type, id, fi, ti))
                    {
                        localDataBase.localRequestOk(string.Format("update  t_fingerRequest set ack={1} where ri={0}", ri, 0x67), null);
                        return 0;
                    }
                }
                sendBackLength = ImportDll.ExSendFingerControl(buffer, (int)type, id, fi, ti);
                // A zero length means the native call wrote nothing. The request is queued again,
                // on the not-handled list for a 4G device and the normal list otherwise, and the
                // row keeps ack 255.
                if(sendBackLength==0)
                {
                    SysaniaCommon.Logger.Error("指纹请求出错，请求将再次处理。。。");
                    if(accessDev is FourGAccessDevice)
                    (accessDev as FourGAccessDevice).addRequestNotHandle(this);
                    else
                    accessDev.addRequest(this);
                }
                else
                {
                    // Once this row is sent, older pending rows on the same tunnel of this device
                    // (ack above 200, lower ri) get ack 101. Then this row is set to 254.
                    localDataBase.localRequestOk(string.Format("update t_fingerrequest set ack={0} where ack>200 and ti={2} and ri<{1} and di={3}", 101, ri, ti, accessDev.di), null);
                    localDataBase.localRequestOk(string.Format("update t_fingerRequest set ack={1} where ri={0}", ri, 254), null);
                }

            }
            return sendBackLength;
        }
        /// <summary>
        /// 全清指纹类型
        /// </summary>
        public int FingerdataType
        {
            // Set by the caller. When a delete finds no stored template, the delete still goes out
            // only if this equals the tunnel's data type.
            get;
            set;
        }
        /// <summary>
        /// 添加指纹数据到当前设备
        /// </summary>
        /// <param name="type"></param>
        /// <param name="wi"></param>
        /// <param name="fi"></param>
        /// <param name="tunnel"></param>
        /// <returns></returns>        
        private bool addFingerDataToCurrentDevice(FingerControlType type, int wi,byte fi,int tunnel)
        {
            // Each tunnel has its own template data type, so the lookup is keyed on person, finger
            // and that type.
            int dataType = (controller as MidaNo.AccessDevice).getFingerDataType(tunnel);
            System.Data.DataTable fingertable = localDataBase.localRequestDataTable(string.Format("select * from fingerdata where wi={0} and fi={1} and datatype={2}",wi,fi,dataType), null);
            // The first row found for this person, finger and the tunnel's data type is used.
            if(controller is MidaNo.AccessDevice&&fingertable!=null&&fingertable.Rows.Count>0&&!string.IsNullOrWhiteSpace(fingertable.Rows[0]["fd"].ToString()))
            {
                if(int.Parse(fingertable.Rows[0]["dataType"].ToString())==dataType)
                {
                    byte[] fd = null;
                    if (type == MidaNo.FingerControlType.DownloadFinger)
                    {
                        // Template length sets the format flag: 512 bytes sets newFinger to false
                        // and 640 sets it to true. Any other length leaves the flag unchanged but
                        // still stores the bytes.
                        fd = (byte[])fingertable.Rows[0]["fd"];
                        if (fd.Length == 512)
                        {
                            accessDev.newFinger = false;
                        }
                        if (fd.Length == 640)
                        {
                            accessDev.newFinger = true;
                        }
                        accessDev.fingerData = fd;
                    }
                    // A delete succeeds here without copying any template bytes.
                    return true;
                }
            }
            else
            {
                SysaniaCommon.Logger.Debug(string.Format("{0}找不到指纹", SysaniaCommon.EnumToString.GetName(type)));
                // With no stored template, a delete still succeeds when FingerdataType matches the
                // tunnel's type; a download never does.
                if (type == MidaNo.FingerControlType.DeleteFingerData&&this.FingerdataType == dataType)
                {
                    return true;
                }
                SysaniaCommon.Logger.Debug(string.Format("通道类型 {0}，删除类型：{1}",dataType, FingerdataType));
            }
            // Reached when a download finds no template, when a delete's type does not match, or
            // when the found row's dataType differs.
            return false;
        }
    }
}
