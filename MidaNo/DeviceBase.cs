/*
 * Abstract base for every device, holding identity, network settings and online state loaded from
 * a database row, plus a request queue guarded by rwlocker. Requests are appended or inserted at
 * the front and then taken from the front by getRequest. getRequest remembers a request that needs
 * an answer as currentRequest, which getCurrentRequest hands out once by marking it handled.
 * Online state comes from keepLink timestamps compared against timeout seconds. Register marks the
 * device as formally online, and reading CanGeneralOfflineEvent after the timeout undoes that
 * once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using SysaniaCommon;
using ZenteRia.Model.Event;
using MidaNo.Message;
using MidaNo.Request;
using NormeTec;
using ZenteRia.Model.Message;

namespace MidaNo
{
    public abstract class DeviceBase
    {
        /// <summary>
        /// Milliseconds given to AcquireWriterLock by the queue methods here and in AccessDevice.
        /// If the lock is not obtained in time, AcquireWriterLock throws instead of waiting longer.
        /// </summary>
        protected const int waitTimeOut = 100;

        /// <summary>
        /// Seconds; the starting value of timeout.
        /// </summary>
        public readonly int DefaultTimeOut = 20;
        /// <summary>
        /// Shared with subclasses for both the request queue and AccessDevice's finger list. Every
        /// access in these classes takes the writer lock, reads included.
        /// </summary>
        protected readonly ReaderWriterLock rwlocker = new ReaderWriterLock();
        private DataBaseRequestHandleCenter db = DataBaseRequestHandleCenter.Instance;
        /// <summary>
        /// onlineTime starts at construction, so a new device counts as online for its first
        /// timeout seconds even before any keepLink.
        /// </summary>
        public DeviceBase()
        {
            requestQueue = new List<ControllerRequestBase>();
            onlineTime = DateTime.Now;
            timeout = DefaultTimeOut;
        }


        public virtual void onAddDevice()
        { 
           
        }

        /// <summary>
        /// 删除控制器
        /// </summary>
        public virtual void onDeleteDevice()
        { 
        }

        #region 公共方法
        /// <summary>
        /// 设备配置,目前只应用于恒远机芯柜的配置
        /// </summary>
        public DEVICE_CONFIGURATION dev { get; set; }

        public virtual bool SupportAddRequest
        {
            get { return true; }
        }
        public virtual bool HandleRequestInLocal
        {
            get { return false; }
        }
        /// <summary>
        /// 设备在数据库中的唯一ID
        /// </summary>
        public int di { get; set; }
        /// <summary>
        /// 设备唯一ID
        /// 门禁的ID和mac的整数形式相同
        /// 柜子的ID和号码的整数形式相同
        /// </summary>
        public long deviceID { get; set; }
        /// <summary>
        /// 是否属于新版本(8字节长整型ID)
        /// </summary>
        public bool NewVersion
        {
            get
            {
                // CreateDeviceBase uses the same comparison to choose the access device class.
                if (deviceID > DeviceFactory.NewVersionFlag)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// 设备链接服务器IDENTITY ID
        /// </summary>
        public string deviceIDString
        {
            get
            {
                // Uppercase hexadecimal without padding, e.g. deviceID 255 gives "FF".
                return deviceID.ToString("X");
            }
        }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string deviceName { get; set; }
        /// <summary>
        /// 设备类型,在DeviceType类中定义
        /// 门禁设备，广告设备，柜子设备
        /// </summary>
        public DeviceType deviceType { get; set; }
        /// <summary>
        /// 是否为默认广告
        /// </summary>
        public short ai { get; set; }
        /// <summary>
        /// 所在门禁系统中X坐标
        /// </summary>
        public int positonX { get; set; }
        /// <summary>
        /// 所在门禁系统中Y坐标
        /// </summary>
        public int positonY { get; set; }
        /// <summary>
        /// 是否可生成下线事件
        /// </summary>
        public virtual bool CanGeneralOfflineEvent
        {
            // Reading this has side effects, and it returns true at most once per registration:
            // when the device is registered and no keepLink happened within timeout seconds. It
            // then clears bRegistered and Online, so later reads return false until Register is
            // called again.
            get
            {
                bool canGeneral = false;
                if (bRegistered && !IsOnline)
                {
                    bRegistered = false;
                    Online = false;
                    canGeneral = true;
                }
                if (canGeneral)
                {
                    generalOnlineOfflineCmd(0);
                }
                return canGeneral;
            }
        }

        /// <summary>
        /// 设备正式在线
        /// </summary>
        public void Register()
        {
            // bRegistered must be set for CanGeneralOfflineEvent ever to return true.
            bRegistered = true;
            Online = true;
        }

        /// <summary>
        /// 生成上、下线SQL事件
        /// </summary>
        /// <param name="online">1上线，0下线</param>
        /// <returns></returns>
        public string generalOnlineOfflineCmd(Byte online)
        {
            // Example: online 1 with di 42 gives "update device set onl=1 where di=42".
            return string.Format("update device set onl={0} where di={1}", online, di);
        }

        public bool Online { get; set; }
        /// <summary>
        /// 与该设备连接的IP地址
        /// </summary>
        public string ip { get; set; }
        /// <summary>
        /// 当前同该设备连接的网关
        /// </summary>
        public string gateway { get; set; }
        /// <summary>
        /// 用于存储广告、指纹信息的缓冲区
        /// </summary>
        public byte[] buffer { get; set; }
        /// <summary>
        /// 与该设备连接的子网掩码
        /// </summary>
        public string mask { get; set; }
        /// <summary>
        /// 最后一次保持通讯时刻
        /// </summary>
        public DateTime onlineTime { get; protected set; }
        /// <summary>
        /// 保持通讯时刻延时
        /// </summary>
        public int timeout { get; set; }

        private bool IsOnline
        {
            get
            {
                // Measures the seconds since the last keepLink. Only a gap strictly greater than
                // timeout counts as offline, so with timeout 20 a gap of exactly 20 seconds is
                // still online.
                TimeSpan ts1 = new TimeSpan(DateTime.Now.Ticks);
                TimeSpan ts2 = new TimeSpan(onlineTime.Ticks);
                if ((ts1.Subtract(ts2)).TotalSeconds > timeout)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// M3主版本号
        /// xx.00版本为普通机芯柜
        /// xx.01版本为智能柜
        /// 恒远机芯柜赋值为0
        /// </summary>
        public int mv { get; set; }
        /// <summary>
        /// N3副版本号，05版本和01版本的区别，01版本刷卡记录会有掩码信息
        /// </summary>
        public int nv { get; set; }
        /// <summary>
        /// 控制器请求队列
        /// </summary>
        public List<ControllerRequestBase> requestQueue { get; private set; }
        /// <summary>
        /// 当前服务端向控制器发送该请求，正在等待控制器回复
        /// </summary>
        public ControllerRequestBase currentRequest { get; set; }

        /// <summary>
        /// 设备是否已正式在线
        /// </summary>
        public bool bRegistered { get; private set; }
        /// <summary>
        /// 保持控制器链接时刻
        /// </summary>
        public void keepLink()
        {
            onlineTime = DateTime.Now;
        }

        /// <summary>
        /// 当前设备链接IP
        /// </summary>
        public string currentIP { get; set; }
        #endregion
        /// <summary>
        /// 处理服务器自己所响应的请求
        /// </summary>
        public virtual OutPutMessageBase handleLocalRequest()
        {
            return null;
        }

        public virtual bool checkOffLine
        {
            get { return true; }
        }

        #region  队列
        /// <summary>
        /// 批量向控制器请求队列中添加请求
        /// </summary>
        /// <param name="requestList">添加的请求</param>
        public void addRequest(List<ControllerRequestBase> requestList)
        {
            // A null list is ignored. Each item goes through the virtual single-item addRequest,
            // so subclass routing applies, and null items are skipped there.
            if (requestList != null)
            {
                foreach (var item in requestList)
                {
                    addRequest(item);
                }
            }
        }
                
        /// <summary>
        /// 向控制器请求队列中添加请求
        /// </summary>
        /// <param name="type">添加的请求</param>
        public virtual bool addRequest(ControllerRequestBase type)
        {
            // A null request adds nothing but still returns true; false comes only from an
            // exception inside List.Add. The lock is requested before the try, so a lock timeout
            // surfaces as an exception.
            bool bCanAdd = true;
            if (type != null)
            {
                Logger.Debug(string.Format("{0}:新增请求------{1}", deviceName, type));

                rwlocker.AcquireWriterLock(waitTimeOut);
                try
                {
                    requestQueue.Add(type);
                }
                catch
                {
                    bCanAdd = false;
                }
                finally
                {
                    rwlocker.ReleaseWriterLock();
                }
            }
            return bCanAdd;
        }
       
        /// <summary>
        /// 向该控制器插入请求
        /// </summary>
        /// <param name="type">插入的请求</param>
        /// <returns>插入请求是否失败</returns>
        public bool InsertRequest(ControllerRequestBase type)
        {
            // Inserts at the front, so getRequest returns it next. Unlike addRequest, it is not
            // logged and cannot be overridden.
            bool bCanAdd = true;
            if (type != null)
            {
                rwlocker.AcquireWriterLock(waitTimeOut);
                try
                {
                    requestQueue.Insert(0, type);
                }
                catch
                {
                    bCanAdd = false;
                }
                finally
                {
                    rwlocker.ReleaseWriterLock();
                }
            }
            return bCanAdd;
        }
        /// <summary>
        /// 从请求队列中获取请求
        /// </summary>
        /// <returns>一条请求</returns>
        public virtual ControllerRequestBase getRequest()
        {
            // Takes from the front, so requests leave in the order added, except that inserted
            // ones jump ahead. The count check and the removal happen under one writer lock.
            ControllerRequestBase request = null;
            rwlocker.AcquireWriterLock(waitTimeOut);
            try
            {
                if (requestQueue.Count > 0)
                {
                    request = requestQueue[0];
                    requestQueue.Remove(request);
                }
            }
            finally
            {
                rwlocker.ReleaseWriterLock();
            }
            // An empty queue returns null and leaves currentRequest untouched. A taken request
            // replaces it, or clears it when no answer is expected.
            if (request != null)
            {
                Logger.Debug(string.Format("{0}:获取请求------{1}", deviceName, request));
                if (request.NeedAnswerRequest)
                {
                    currentRequest = request;
                }
                else
                {
                    currentRequest = null;
                }
            }
            return request;
        }
        /// <summary>
        /// 上一次的请求
        /// </summary>
        /// <returns>上一次的请求</returns>
        public virtual ControllerRequestBase getCurrentRequest(bool networkRequest = false)
        {
            // Returns currentRequest at most once, marking it handled. With networkRequest true,
            // only a ChangeDeviceSettingsRequest is returned. Any other pending request stays
            // unhandled, so a later call with false can still take it.
            if (currentRequest != null && !currentRequest.bHandled)
            {
                if (networkRequest)
                {
                    if (currentRequest is ChangeDeviceSettingsRequest)
                    {
                        currentRequest.bHandled = true;
                        return currentRequest;
                    }
                }
                else
                {
                    currentRequest.bHandled = true;
                    return currentRequest;
                }
            }
            return null;
        }

        #endregion
        /// <summary>
        /// 根据数据库表数据填充该设备对象
        /// </summary>
        /// <param name="row">数据行</param>
        public virtual void fillData(DataRow row)
        {
            // Subclasses call this first and then read their own columns. Every column except ai
            // must hold parseable text, and a blank ai leaves its value unchanged.
            di = int.Parse(row["di"].ToString());
            deviceID = long.Parse(row["dID"].ToString());
            deviceName = row["dnm"].ToString();
            mv = int.Parse(row["MV"].ToString());
            nv = int.Parse(row["nv"].ToString());
            ip = row["ip"].ToString();
            mask = row["mask"].ToString();
            gateway = row["gateway"].ToString();
            if (!string.IsNullOrEmpty(row["ai"].ToString()))
            {
                ai = short.Parse(row["ai"].ToString());
            }

            positonX = int.Parse(row["kx"].ToString());
            positonY = int.Parse(row["ky"].ToString());
            Online = CommonHandler.intToBool(int.Parse(row["onl"].ToString()));
        }

        /// <summary>
        /// Equality and the hash code are by deviceID only.
        /// </summary>
        public override bool Equals(object obj)
        {
            // A null or non-DeviceBase argument gives false. The concrete class is not compared,
            // so devices of different classes with the same deviceID are equal.
            DeviceBase device = obj as DeviceBase;
            if (device != null && device.deviceID == this.deviceID)
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return deviceID.GetHashCode();
        }
        /// <summary>
        /// 报警确认
        /// </summary>
        /// <param name="evt">事件</param>
        public void addConfirmEvent(ReportEventInfo evt)
        {
            // Only an event whose bConfirmed is 0 sends its generated confirm command to the
            // shared request center; any other event is ignored.
            if (evt.sysaniaEvent.bConfirmed == 0)
            {
                //sql添加
                db.localRequestOk(evt.eventGenerateConfirmCommand(), null);
            }
        }

    }
}
