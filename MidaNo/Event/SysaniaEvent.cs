/*
 * Defines the base event record and its level-specific subclasses, whose constructors chain so
 * each layer sets its defaults after the one below. A new import event passes through the base
 * (camera tunnel disabled), then the confirm layer (bConfirmed 0), then its own constructor, which
 * sets the level and may raise bConfirmed to 1.
 */
using NormeTec;
using SysaniaCommon;

namespace MidaNo.Event
{
    public abstract class SysaniaEvent
    {
        public SysaniaEvent()
        {
            CameraTunnel = CameraTunnel.Disable;
        }

        public string eventName
        {
            get;
            set;
        }

        public string eventDeatil
        {
            get;
            set;
        }

        public EventLevel level
        {
            get;
            set;
        }

        public string levelString
        {
            get
            {
                // Computed on every read from level, so it follows any later change to level.
                return EnumToString.GetName(level);
            }
        }

        public bool reportCamera
        {
            get;
            set;
        }

        public bool canReportCamera
        {
            get;
            set;
        }

        public CameraTunnel CameraTunnel
        {
            get;
            set;
        }

        public byte bConfirmed
        {
            get;
            set;
        }

        /// <summary>
        /// 克隆方法,需要注意浅表现象和可能的线程情况
        /// </summary>
        /// <returns>一个新的AlandEvent实例</returns>
        public SysaniaEvent Clone()
        {
            // The copy shares the original's string references; setting a property on either
            // afterwards does not affect the other.
            return (SysaniaEvent)this.MemberwiseClone();
        }
    }

    public class SysaniaImportEvent : SysaniaConfrimEvent
    {
        public SysaniaImportEvent()
            : base()
        {
            this.level = EventLevel.ImportantEvent;
            if (ServerInfo.Instance.importEventAutoTerminate)
            {
                // Runs after the confirm base constructor, so this overrides its 0; with the
                // setting off the event starts unconfirmed.
                bConfirmed = 1;
            }
        }
    }

    public abstract class SysaniaConfrimEvent : SysaniaEvent
    {
        public SysaniaConfrimEvent()
            : base()
        {
            bConfirmed = 0;
        }
    }

    public class SysaniaEmergencyEvent : SysaniaConfrimEvent
    {
        public SysaniaEmergencyEvent()
            : base()
        {
            this.level = EventLevel.EmergencyEvent;
        }
    }

    public class SysaniaStatusEvent : SysaniaGeneralEvent
    {
        public SysaniaStatusEvent()
            : base()
        {

        }
    }
}
