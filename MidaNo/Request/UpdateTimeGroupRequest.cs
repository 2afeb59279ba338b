/*
 * Sends one time group, chosen by the number given at construction, to an access device and judges
 * the device's reply. SendRequest loads the timegroup row, turns it into a TIMEGROUP through the
 * base class and sends it with SendWorkTime. handleTimeGroup checks the reply against the database
 * through the base and records UpdateTimeGroupOK or UpdateTimeGroupFaild in CurrentEvent.
 */
using System.Linq;
using ZenteRia.Model.Event;

namespace MidaNo.Request
{
    /// <summary>
    /// 更新时段
    /// </summary>
    public class UpdateTimeGroupRequest : TimeGroupRequest
    {
        public UpdateTimeGroupRequest(DeviceBase device, byte ti)
            : base(device)
        {
            currentGroup = ti;
        }

        public byte currentGroup
        {
            get;
            private set;
        }

        #region ControllerRequestBase 成员

        public override string RequestName
        {
            get { return "更新时段 "; }
        }

        #endregion


        public override int SendRequest(byte[] buffer)
        {
            string commandStr = string.Format(@"select * from timegroup where ti={0}", currentGroup);
            System.Data.DataTable dt =  localDataBase.localRequestDataTable(commandStr,null);
            if (dt != null && dt.Rows.Count > 0)
            {
                TIMEGROUP tg = getTimeGroupFromDataBase(dt.Rows[0]);
                // The group is looked up only by ti; nothing is sent when no row exists.
                sendBackLength = ImportDll.SendWorkTime(buffer, 1, ref tg);
            }
            return sendBackLength;
        }


        /// <summary>
        /// Sets CurrentEvent to OK or failed from the base comparison.
        /// </summary>
        public override bool handleTimeGroup(TIMEGROUP tg)
        {
            // The base looks up the row by the reply's own Num, not by currentGroup, so a reply
            // for another group is checked against that group's row.
            bool isEqual = base.handleTimeGroup(tg);
            if (isEqual)
            {
                CurrentEvent = GenerateEventType.UpdateTimeGroupOK;
                return isEqual;
            }
            CurrentEvent = GenerateEventType.UpdateTimeGroupFaild;
            return isEqual;
        }
    }
}
