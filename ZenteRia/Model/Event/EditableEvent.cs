/*
 * Holds the display texts and event levels for spare inputs 3 and 4. Each input has an Input name
 * and an Output name, plus its own EventLevel. InitDefault fills all six properties at once, and
 * the class is marked Serializable.
 */
using ZenteRia.Model.Event;
using System;

namespace ZenteRia.Model.Event
{
    /// <summary>
    /// 可编辑的事件
    /// </summary>
    [Serializable]
    public class EditableEvent
    {

        //备用输入口3动作 
        public string ExpandInput3Name
        {
            get;
            set;
        }

        //备用输入口3复位
        public string ExpandOutput3Name
        {
            get;
            set;
        }

        //备用输入口4动作 
        public string ExpandInput4Name
        {
            get;
            set;
        }

        //备用输入口4复位 
        public string ExpandOutput4Name
        {
            get;
            set;
        }

        public EventLevel ExpandInput3EventType { get; set; }

        public EventLevel ExpandInput4EventType { get; set; }

        /// <summary>
        /// Sets default names for spare inputs 3 and 4, with both raising important events.
        /// </summary>
        public void InitDefault()
        {
            this.ExpandInput3Name = "备用输入口3动作";
            this.ExpandInput4Name = "备用输入口4动作";
            // The Output properties get the reset text of the same spare input.
            this.ExpandOutput3Name = "备用输入口3复位";
            this.ExpandOutput4Name = "备用输入口4复位";
            // Both levels start at ImportantEvent, but each can be changed on its own.
            this.ExpandInput3EventType = EventLevel.ImportantEvent;
            this.ExpandInput4EventType = EventLevel.ImportantEvent;
        }
    }
}
