namespace ZenteRia.NewAccess.Model.common
{
    /// <summary>
    /// Kinds of the messages the NewAccess handlers post to ClientManagement (HandlerBase.postMessageToClient).
    /// The handlers' names and ClientManagement's names stand for the same kinds.
    /// </summary>
    public enum EnumClientMsgType
    {
        /// <summary>heartbeat of a tunnel; t = KeyValuePair(tunnel index, tunnel id)</summary>
        NewAccessIMonitBusiness = 1,
        keepLinkMsg = NewAccessIMonitBusiness,
        /// <summary>device busy; t = the reply records</summary>
        NOTICE = 2,
        deviceBusyMsg = NOTICE,
        /// <summary>center validation request; t = the 8-byte card/finger records</summary>
        VERIFYREQUEST = 3,
        requestValidation = VERIFYREQUEST,
        /// <summary>progress of a command (businessType, Maximum, CurrentValue, msg)</summary>
        CMD_BEGIN_UNLOCK = 4,
        UPLOADPERC = CMD_BEGIN_UNLOCK,
        OperationResult = CMD_BEGIN_UNLOCK,
        progressBarPopup = CMD_BEGIN_UNLOCK,
        /// <summary>end of a command, with a text</summary>
        CMD_FINISHED = 5,
        NOT_FOUND_DATA = CMD_FINISHED,
        hintMsg = CMD_FINISHED,
        /// <summary>device information (businessType says which)</summary>
        DEVICEOPERATION = 6,
        serviceMessage = DEVICEOPERATION,
        exceptionMsg = 7,
        occurDownloadException = 8,
    }

    /// <summary>What a DEVICEOPERATION message carries.</summary>
    public enum EnumDeviceOperationBusinessType
    {
        /// <summary>the controller's module versions</summary>
        GETPERSISTSN = 1,
    }

    /// <summary>Message type of DeviceBase.sendSysaniaServerGenericityMsgAndSendWithInt.</summary>
    public enum EventClientMsgType
    {
        DEV_PRI = 61,
    }

    /// <summary>Tip (popup) kind of DeviceBase.sendSysaniaServerGenericityMsgAndSendWithInt.</summary>
    public enum EventTipType
    {
        RUNNING = 0,
        FINISHED = 4,
    }

    /// <summary>A message from a NewAccess handler to the operators' clients.</summary>
    public class ClientMsgModel
    {
        public ClientMsgModel(EnumClientMsgType msgType)
        {
            this.msgType = msgType;
        }

        public EnumClientMsgType msgType { get; set; }
        public object t { get; set; }
        public string msg { get; set; }
        public int businessType { get; set; }
        public int CurrentValue { get; set; }
        public int Maximum { get; set; }
    }
}
