/*
 * Holds editable display names and event levels for expansion inputs 3 and 4 and their output
 * entries; InitDefault fills all six properties with fixed labels and marks both inputs as
 * ImportantEvent.
 */
using System;

namespace MidaNo.Event
{
    [Serializable]
    public class EditableEvent
    {
        public String ExpandInput3Name
        {
            get;
            set;
        }

        public String ExpandOutput3Name
        {
            get;
            set;
        }

        public String ExpandInput4Name
        {
            get;
            set;
        }

        public string ExpandOutput4Name
        {
            get;
            set;
        }

        public EventLevel ExpandInput3EventType
        {
            get;
            set;
        }

        public EventLevel ExpandInput4EventType
        {
            get;
            set;
        }

        /// <summary>
        /// Nothing calls this automatically: until it runs, the names stay null and both event
        /// types hold the enum's zero value.
        /// </summary>
        public void InitDefault()
        {
            ExpandInput3Name = "备用输入口3动作";
            ExpandInput4Name = "备用输入口4动作";
            ExpandOutput3Name = "备用输入口3复位";
            ExpandOutput4Name = "备用输入口4复位";
            ExpandInput3EventType = EventLevel.ImportantEvent;
            ExpandInput4EventType = EventLevel.ImportantEvent;
        }
    }
}
