/*
 * Turns an update of the cabin_request table into device work while limiting how many requests are
 * in progress at once. handleUpdate claims pending rows (ack 255) by setting them to 254, adds
 * their device IDs to requestIDList, and stops when the in-progress count reaches
 * SysaniaServerInfo.MaxOperation. For each device, getRequest produces an upload-data request
 * followed by a cabin-request-finished request. The handle builds this factory only for Update
 * messages.
 */
using MidaNo.RequestFactory;
using MidaNo.Message;
using MidaNo.Request;
using MidaNo.ControllerRequest.AccessDevice.FourG;
using System.Collections.Generic;
using System.Linq;
using NormeTec;
using System.Data;
using ZenteRia.Model.RequestFactory;
namespace MidaNo.RequestFactory.Client
{
   public  class Cabin_RequestdUpdateRequestFactory : UpdateRequestFactoryBase
    {
        /// <summary>
        /// The cap is read once, when the factory is constructed.
        /// </summary>
        readonly int maxBurningCount = SysaniaServerInfo.MaxOperation;

       public  Cabin_RequestdUpdateRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }

        public override string FactoryName
        {
            get
            {
                return "防护舱请求";
            }
        }




        protected override void handleUpdate()
        {
            int burning = 0;
            // Rows with ack from 200 to 254 count as already in progress; if the query returns
            // null, the count stays 0.
            DataTable data2 = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select * from cabin_request where ack between 200 and 254");
            if (data2 != null)
                burning = data2.Rows.Count;
            DataTable data = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select * from cabin_request where ack=255");
            if (data != null)
            {
                foreach (DataRow dr in data.Rows)
                {
                    // With a cap of 5 and 3 rows in progress, at most two pending rows are claimed
                    // and any others stay at 255.
                    if (burning>=maxBurningCount)
                        break;
                    // int.Parse throws if the di column does not hold an integer.
                    int devID = int.Parse(dr["di"].ToString());
                    requestIDList.Add(devID);
                    // Only a row still at 255 is moved to 254, which is inside the 200–254 range,
                    // so it counts as in progress on the next call.
                    DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update cabin_request set ack=254 where ack=255 and di={0}", devID));
                    burning++;
                }
            }
        }


        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> list = new List<ControllerRequestBase>();
            list.Add(new UploadDataRequest(device));
            list.Add(new CabinRequestFinishedRequest(device));
            return list;
        }
    }

   public class Cabin_RequestRequestFactoryHandle : RequestFactoryHandleBase
   {
       public Cabin_RequestRequestFactoryHandle(SqlType type)
           : base(type)
       {
       }
       public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
       {
           switch (this.type)
           {

               case SqlType.Update:
                   return new Cabin_RequestdUpdateRequestFactory(message);

           }
           // Insert and delete messages on this table produce no factory.
           return null;

       }
   }
   
}
