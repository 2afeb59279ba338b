/*
 * Deletes a time period on the device by writing an empty group in place of the stored one. The
 * group number is fixed in the constructor. SendRequest builds an empty TIMEGROUP for it and keeps
 * the written length in sendBackLength. handleTimeGroup then judges the device's reply.
 */
using ZenteRia.Model.Event;
namespace MidaNo.Request
{
    /// <summary>
    /// 删除时段请求
    /// </summary>
    public class DeleteTimeGroupRequest:TimeGroupRequest
    {
        public DeleteTimeGroupRequest(DeviceBase device,byte ti) : base(device) { currentGroup = ti; }

        public override string RequestName
        {
            get
            {
                return "删除时段";
            }
        }

        public byte currentGroup { get; private set; }
        /// <summary>
        /// 发送请求
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public override int SendRequest(byte[] buffer)
        {
            // EmptyGroup supplies the blank record for this group number, so the device's slot is
            // overwritten rather than removed.
            TIMEGROUP temp = EmptyGroup(currentGroup);
            sendBackLength = ImportDll.SendWorkTime(buffer, 1, ref temp);
            return sendBackLength;
        }

        /// <summary>
        /// 处理响应忽略ack
        /// </summary>
        /// <param name="tg"></param>
        /// <returns></returns>
        public override bool handleTimeGroup(TIMEGROUP tg)
        {
            // Success is the reverse of an update: the reply must no longer hold a valid group.
            // The same UpdateTimeGroupOK and UpdateTimeGroupFaild events are reused for the
            // outcome.
            bool result = !tg.IsValidGroup();
            if (result)
            {
                CurrentEvent = GenerateEventType.UpdateTimeGroupOK;
                return result;
            }
            else
            {
                CurrentEvent = GenerateEventType.UpdateTimeGroupFaild;
                return result;
            }
        }
    }
}
