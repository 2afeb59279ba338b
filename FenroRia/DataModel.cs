/*
 * Pairs a byte array with an IPEndPoint; neither property is validated or defaulted.
 */
using System.Net;

namespace FenroRia
{
    public class DataModel
    {
        public byte[] buffer
        {
            get;
            set;
        }

        public IPEndPoint remoteIpEndPoint
        {
            get;
            set;
        }
    }
}
