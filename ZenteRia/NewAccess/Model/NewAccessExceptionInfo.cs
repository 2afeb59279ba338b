/*
 * A plain holder for the columns of one exception-table row; nothing in the class fills or checks
 * these values.
 */
namespace ZenteRia.NewAccess.Model
{
    /// <summary>A row of the exception table (ServerInfo.ExceptionTableName).</summary>
    public class NewAccessExceptionInfo
    {
        public int exId { get; set; }
        public ulong exDevSid { get; set; }
        public int exTunnelId { get; set; }
        public int exTunnelIndex { get; set; }
        public string exInfo { get; set; }
        public int exStatus { get; set; }
        public long exEmt { get; set; }
        public string exStandby { get; set; }
    }
}
