using System;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.Network
{
    /// <summary>The tunnel id last seen in a heartbeat of a terminal index, and when.</summary>
    public class TunnelIndexValid
    {
        public int v { get; set; }
        public DateTime time { get; set; }
    }

    /// <summary>Terminal index -> the tunnel that answered heartbeats from it.</summary>
    public class TunnelIndexValidDic : Dictionary<byte, TunnelIndexValid>
    {
        public void updateValueByKey(byte key, int tunnelId)
        {
            lock (this) this[key] = new TunnelIndexValid { v = tunnelId, time = DateTime.Now };
        }
    }
}
