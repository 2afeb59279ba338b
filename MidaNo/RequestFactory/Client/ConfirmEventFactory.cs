/*
 * Turns a delete on the event confirmation table into an outgoing confirmation message instead of
 * device requests. The handle accepts only deletes. handleDelete builds an
 * OutputConfrimEventMessage from the event ID it reads.
 */
using MidaNo.RequestFactory;
using MidaNo.Message;
using MidaNo.Request;
using MidaNo.ControllerRequest.AccessDevice.FourG;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public class ConfirmEventDeleteRequestFactory : DeleteRequestFactoryBase
    {
        public ConfirmEventDeleteRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }
        public override string FactoryName
        {
            get
            {
                return "确认事件";
            }
        }
        //esi int 4  0全部 大于0代表特定事件
        protected override void handleDelete()
        {
            int esi = getDeviceID();
            // Negative IDs are clamped. Example: esi=-3 becomes 0, which per the field note above
            // means all events.
            if (esi < 0)
                esi = 0;
            // Produces an outgoing confirmation message and no device requests.
            OutPutMessage = new OutputConfrimEventMessage();
            OutPutMessage.fillData(esi);
        }
    }


    public class ConfirmEventRequestFactoryHandle : RequestFactoryHandleBase
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public ConfirmEventRequestFactoryHandle(SqlType type) : base(type)
        {
        }
        /// <summary>
        /// 获得解析命令工厂
        /// </summary>
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {
                case SqlType.Delete:
                    return new ConfirmEventDeleteRequestFactory(message);
            }
            // Inserts and updates produce no factory.
            return null;
        }
    }

}
