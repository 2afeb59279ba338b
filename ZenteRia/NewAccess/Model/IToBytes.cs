namespace ZenteRia.NewAccess.Model
{
    /// <summary>A record sent to the controller as a fixed-size byte block.</summary>
    public interface IToBytes
    {
        byte[] ToBytes();
    }
}
