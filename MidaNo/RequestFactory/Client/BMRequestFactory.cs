/*
 * Chooses and runs the factory for map-related SQL messages. The handle returns
 * BMUpdateRequestFactory for Update messages and BMRequestFactory for every other SQL type. The
 * general factory always regenerates the region tree message. The update factory regenerates it
 * only when the message carries certain parameters.
 */
using MidaNo.RequestFactory;
using MidaNo.Message;
using MidaNo.Request;
using MidaNo.ControllerRequest.AccessDevice.FourG;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public class BMUpdateRequestFactory : UpdateRequestFactoryBase
    {
        public BMUpdateRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }

        public override string FactoryName
        {
            get
            {
                return "地图更新";
            }
        }


        protected override void handleUpdate()
        {
            // Updates without an "ar" or "ag" parameter leave the region tree untouched, so
            // unrelated update messages do not trigger a rebuild.
            if (haveParm("ar") || haveParm("ag"))
                this.generatRegionTreeMessage();
        }
    }

    public class BMRequestFactory : ClientRequestFactoryBase
    {
        public BMRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }

        public override string FactoryName
        {
            get
            {
                return "地图操作";
            }
        }

        public override void  handleFactory()
        {
            generatRegionTreeMessage();
        }
    }

    public class BMRequestFactoryHandle : RequestFactoryHandleBase
    {
        public BMRequestFactoryHandle(SqlType type)
            : base(type)
        {
        }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {

                case SqlType.Update:
                    return new BMUpdateRequestFactory(message);

            }
            // Every type other than Update falls through to here, so this method never returns
            // null, unlike the other handles.
            return new BMRequestFactory(message);


        }
    }
   
}
