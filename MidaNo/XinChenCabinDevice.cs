/*
 * Handles a cabinet device whose work comes from the cht table rather than a request queue.
 * SupportAddRequest is false and HandleRequestInLocal is true. handleLocalRequest takes the oldest
 * pending row for this device, runs the matching request and records the outcome in the ack
 * column.
 */
using MidaNo.Message;
using MidaNo.Request;
using NormeTec;
using System;
using ZenteRia.Model.Message;

namespace MidaNo
{
    public class XinChenCabinDevice : DeviceBase
    {
        public override void fillData(System.Data.DataRow row)
        {
            base.fillData(row);
            // The cabinet number is bits 48 to 55 of deviceID; an ID of 0x0003000000000000 gives
            // 3.
            num = (byte)((deviceID >> 48) & 0xFF);
        }

        /// <summary>
        /// 当前设备的编号, 即机柜的编号
        /// </summary>
        public byte num { get; private set; }

        public int NumInt
        {
            get
            {
                return (num + 10000);
            }
            // The getter adds 10000, but the setter keeps only the low four bits, so 10003 sets
            // num to 3 and reads back as 10003; numbers above 15 do not round-trip.
            set
            {
                num = (byte)(value & 0x0F);
            }
        }

        public override bool SupportAddRequest
        {
            get
            {
                return false;
            }
        }

        public override bool HandleRequestInLocal
        {
            get
            {
                return true;
            }
        }

        public override OutPutMessageBase handleLocalRequest()
        {
            // Picks the row with the lowest ci where ack is 255 and ct is 2, one waiting command
            // for this device.
            var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format(
           "select first 1 * from cht where di={0} and ack={1} and ct={2} order by ci asc",
           this.di, Convert.ToByte(0xFF), Convert.ToByte(2)),
               null);
            if (dt != null && dt.Rows.Count > 0)
            {
                //先激活这个请求
                var row = dt.Rows[0];

                long ci = long.Parse(row["ci"].ToString());

                // Marks the row 254 before running it so a later call does not pick it again; if
                // cp1 matches no request type, the row stays at 254 and null is returned.
                DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format(
               "update cht set ack={0} where ci={1}",
               Convert.ToByte(0xFE), ci),
                   null);
                var type = (XinChenRequestType)(byte.Parse(row["cp1"].ToString()));

                XinChenRequest request = null;
                switch (type)
                {
                    case XinChenRequestType.XinChenClose:
                        request = new XinChenCloseRequest(this);
                        break;
                    case XinChenRequestType.XinChenReset:
                        request = new XinChenResetRequest(this);
                        break;
                    case XinChenRequestType.XinChenUnlock:
                        request = new XinChenUnlockRequest(this);
                        break;
                    case XinChenRequestType.XinChenSyncTime:
                        request = new XinChenSyncTimeRequest(this);
                        break;
                    case XinChenRequestType.XinChenGetStatus:
                        request = new XinChenGetStatusRequest(this);
                        break;
                    case XinChenRequestType.XinChenGetEventList:
                        request = new XinChenGetEventListRequest(this);
                        break;
                }

                if (request != null)
                {
                   // ack becomes 0 on success and 100 on failure; the request's message is
                   // returned either way.
                   var result= request.startHandleLocalReuest();
                   DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format(
                  "update cht set ack={0} where ci={1}",
                  result ? Convert.ToByte(0x00) : Convert.ToByte(100), ci),
                      null);

                    return request.message;
                }
            }
            return null;
        }
    }
}
