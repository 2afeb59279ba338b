/*
 * Factory built on a fixed message text that only sets a region-tree output message; it adds no
 * send packages itself, so its requestList starts empty.
 */
using ZenteRia.Model;
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.RequestFactory;
using ZenteRia.NewAccess.Service;
using MidaNo.Message;
namespace ZenteRia.NewAccess.RequestFactory
{
    class RefreshRegionTree: NewAccesstRequestFactoryBase
    {
        public RefreshRegionTree():base(new InputSqlNoInqueryMessage("fad"))
        {

            this.OutPutMessage = new OutputRegionTreeMessage();
 }
    }
}
