/*
 * Handles updates to the shutter-door time groups. The handle builds the update factory only for
 * Update messages and returns null for every other type. handleUpdate records the message's device
 * ID and reads the "ti" condition into a field. getRequest then wraps that value in a single
 * SendJLMTimeGroupRequest for each device.
 */
using MidaNo.RequestFactory;
using MidaNo.Message;
using MidaNo.Request;
using MidaNo.ControllerRequest.AccessDevice.FourG;
using System.Collections.Generic;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public class JLMTimeGroupRequestFactoryHandle : RequestFactoryHandleBase
    {
        public JLMTimeGroupRequestFactoryHandle(SqlType type)
            : base(type)
        {
        }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {
                case SqlType.Update:
                    return new JLMTimeGroupUpdateRequestFactory(message);
            }
            return null;
        }
    }

    public class JLMTimeGroupUpdateRequestFactory : UpdateRequestFactoryBase
    {
        /// <summary>
        /// Stays -1 when "ti" is missing or blank. A non-numeric "ti" leaves 0, because
        /// int.TryParse writes 0 when it fails.
        /// </summary>
        private int ti=-1;
        public JLMTimeGroupUpdateRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }

        public override string FactoryName
        {
            get
            {
                return "更新卷帘门时段";
            }
        }
        TimeGroupHelper Helper = new TimeGroupHelper();
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> list = new List<ControllerRequestBase>();
            // Reads ti as it stands when called, so a value parsed in handleUpdate is carried into
            // the request.
            list.Add(new SendJLMTimeGroupRequest(device,ti));
            return list;
        }

        protected override void handleUpdate()
        {
            int devID = getDeviceID();
            // A device ID of 0 or below is not added, so such a message yields no device to send
            // to.
            if (devID > 0)
                this.requestIDList.Add(devID);
            string info = getConditionValue("ti");
            if (!string.IsNullOrWhiteSpace(info))
            {
                int.TryParse(info, out ti);
            }
         }
    }


}
