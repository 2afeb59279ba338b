namespace ZenteRia.NewAccess.Model
{
    /// <summary>TUNNEL_PRI.PRI_MODIFIED: 0 when the device holds the row as stored, else why it must be sent again.</summary>
    public enum RefreshPriStatus
    {
        Delete = 1,
    }
}
