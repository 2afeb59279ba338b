/*
 * Answers a region refresh by producing an OutputRegionTreeMessage. No device requests are built
 * here.
 */
using MidaNo.Message;
using MidaNo.Request;
using ZenteRia.Model.Message;

namespace MidaNo.RequestFactory.PackageRequestFactory
{
    public class RefreshRegionTreeRequestFactory : PackageRequestFactoryBase
    {
        public RefreshRegionTreeRequestFactory() { }
        public override string FactoryName
        {
            get { return "刷新区域"; }
        }
        /// <summary>
        /// Only sets the output message. Any content in it comes from that message type.
        /// </summary>
        public override void handleFactory()
        {
            OutPutMessage = new OutputRegionTreeMessage();
        }
    }
}
