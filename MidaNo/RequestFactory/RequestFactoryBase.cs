using System.Collections.Generic;
using MidaNo;
using MidaNo.Request;
using ZenteRia.Model.Message;

namespace ZenteRia.Model.RequestFactory
{
    /// <summary>
    /// Base of every request factory. DeviceManagement reads the flags and lists after
    /// handleFactory has run: devices to delete, add or re-read, the message for the clients, and
    /// the devices (requestIDList, or all controllers) that get getRequest's requests.
    /// </summary>
    public abstract class RequestFactoryBase : IRequestFactoryBase
    {
        protected RequestFactoryBase()
        {
            requestIDList = new List<int>();
        }

        /// <summary>
        /// Virtual, not abstract: factories without a name of their own log their class name.
        /// </summary>
        public virtual string FactoryName
        {
            get { return GetType().Name; }
        }

        public virtual void handleFactory()
        {
        }

        /// <summary>
        /// The requests for one device; empty unless a factory overrides it.
        /// </summary>
        public virtual List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            return new List<ControllerRequestBase>();
        }

        public virtual bool haveRequest
        {
            get { return requestIDList.Count > 0; }
        }

        /// <summary>
        /// 需要下发请求的设备编号
        /// </summary>
        public List<int> requestIDList { get; private set; }

        /// <summary>
        /// 下发给所有在线控制器
        /// </summary>
        public bool bAllController { get; protected set; }

        public bool deleteDevice { get; protected set; }

        public bool AddDevice { get; protected set; }

        public bool updateDeviceIp { get; protected set; }

        /// <summary>
        /// 发给客户端的消息
        /// </summary>
        public OutPutMessageBase OutPutMessage { get; protected set; }

        protected void generatRegionTreeMessage()
        {
            OutPutMessage = new OutputRegionTreeMessage();
        }

        public List<object> toBeSent { get; set; }

        public virtual void extendTheProcessing()
        {
        }

        public virtual bool isExtendTheProcessing()
        {
            return false;
        }
    }
}
