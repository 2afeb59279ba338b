/*
 * Handles inserts into the device table. The factory adds no table fields of its own. Handling an
 * insert sets AddDevice and then regenerates the region tree message, so the newly added device
 * appears in that tree.
 */
using MidaNo.RequestFactory;
using MidaNo.Message;
using MidaNo.Request;
using MidaNo.ControllerRequest.AccessDevice.FourG;


namespace MidaNo.RequestFactory.Client
{
    /// <summary>
    /// 设备的插入工厂
    /// </summary>
    public class DeviceInsertRequestFactory : InsertRequestFactoryBase
    {
        public DeviceInsertRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }
        public override string FactoryName
        {
            get
            {
                return "插入设备";
            }
        }

        /// <summary>
        /// Names the database table this insert factory targets.
        /// </summary>
        protected override string tableName
        {
            get
            {
                return "device";
            }
        }

        /// <summary>
        /// 插入的字段，需与数据库表中的一致
        /// </summary>
        protected override void addTableItems()
        {
           
        }

        protected override void handleInsert()
        {
            this.AddDevice = true;
            this.generatRegionTreeMessage();
        }
    }
}
