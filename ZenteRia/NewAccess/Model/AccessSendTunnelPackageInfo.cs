namespace ZenteRia.NewAccess.Model
{
    /// <summary>A command waiting for a tunnel (ACCESS_SEND_TUNNEL_PACKAGE), logged when a client deletes privileges.</summary>
    public class AccessSendTunnelPackageInfo
    {
        public int TUNNEL_DI { get; set; }
        public byte CMD { get; set; }
    }

    /// <summary>Commands logged in ACCESS_SEND_TUNNEL_PACKAGE.</summary>
    public enum NewAccessFrameCmd : byte
    {
        DELETE_USER_CMD = Constant.PackageType.PriCmd,
    }
}
