namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// TUNNEL_CMD.ACK written when the controller answers a command (255 new, 254 sent; the ack
    /// handlers write 1 for success and 0 for failure). It sits in the senders' namespace, which
    /// wins over SysaniaCommon.AckType there and stays out of the parts that import both.
    /// </summary>
    public enum AckType
    {
        ACK_FAILED = 0,
        ACK_SUCCESS = 1,
    }
}
