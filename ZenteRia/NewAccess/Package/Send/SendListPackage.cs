/*
 * Base for packages whose body is a list of records. A subclass supplies listItems, and
 * getSendDatas converts each record with ToBytes and appends it to datas. SendBase then packs the
 * records into packages of about 2048 body bytes.
 */
using System.Collections.Generic;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package.Send;

namespace ZenteRia.NewAccess.Package.Send
{
    public abstract class SendListPackage : SendTunnelPackage
    {

        public abstract List<IToBytes> listItems();
        public SendListPackage(int tunnelId, long emt)
            : base(tunnelId, emt)
        {
        }

        /// <summary>
        /// The method upcasts a typed list to List&lt;IToBytes&gt; element by element, keeping the
        /// order. A null list throws when enumerated.
        /// </summary>
        protected List<IToBytes> fillToBytes<T>(List<T> list) where T : IToBytes
        {
            List<IToBytes> newList = new List<IToBytes>();
            foreach (T item in list)
            {
                IToBytes it = (IToBytes)item;
                newList.Add(it);
            }
            return newList;
        }
        /// <summary>
        /// SendBase sizes and places items by the first item's length, so every ToBytes result
        /// should be the same length.
        /// </summary>
        public override List<byte[]> getSendDatas()
        {
            //取得list 对象 并加入
            foreach (IToBytes item in listItems())
            {
                datas.Add(item.ToBytes());
            }
            return base.getSendDatas();
        }
    }
}
