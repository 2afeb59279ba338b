/*
 * Reads length-prefixed frames from a NetworkStream, keeping any bytes past the end of one frame
 * in tempData for the next Read call. Read first tries to serve a whole frame from those leftover
 * bytes. Otherwise it prepends them and waits on timed asynchronous reads until a full frame has
 * arrived. Every frame it returns is checked by checkError, and a frame that fails the check comes
 * back as null. Since tempData and tempDataLenth carry over between calls, each call depends on
 * the state the previous one left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.IO;

namespace ZenteRia.NewAccess.Network
{
    public class AccessNetStream : IDisposable
    {
        public string encodingType { get; set; }

        /// <summary>
        /// Size of each BeginRead buffer and the usual size of tempData (10240 bytes).
        /// </summary>
        public int ReceiveBufferSize = 1024 * 10;

        public AccessNetStream(NetworkStream stream) {
            tempData = new byte[ReceiveBufferSize];
            Stream = stream;
        }
        

        /// <summary>
        /// Frame length is the 16-bit value at offsets 5–6 plus 35, so at least 7 bytes must be
        /// buffered first. For example, bytes 0x10,0x00 there on a little-endian machine give 16 +
        /// 35 = 51 bytes.
        /// </summary>
        private int getTotalLenght(byte[] data)
        {
            return BitConverter.ToUInt16(data, 5) + 31 + 4;
        }

        /// <summary>
        /// Count of valid leftover bytes at the start of tempData; zero means there is nothing
        /// carried over.
        /// </summary>
        protected int tempDataLenth = 0;

        protected byte[] tempData = null;

        public NetworkStream Stream { get; protected set; }


        public virtual void Read(out byte[] data)
        {
            SysaniaCommon.Network.AsyncReadStateObject state = new SysaniaCommon.Network.AsyncReadStateObject()
            {
                eventDone = new System.Threading.ManualResetEvent(false),
                stream = Stream,
                exception = null, 
                numberOfBytesRead = -1
            };

            byte[] buftemp = new byte[ReceiveBufferSize];

            using (MemoryStream memStream = new MemoryStream(ReceiveBufferSize))
            {

                int TotalBytes = 0;
                int temptotalB = 0;

                temptotalB = tempDataLenth;
                // Serves a frame without touching the socket when the leftovers already hold a
                // complete one, then shifts the remaining surplus to the front of a fresh buffer.
                if (tempDataLenth > 6) {
                    TotalBytes = getTotalLenght(tempData);     
                    if (temptotalB >= TotalBytes)
                    {
                        var surplusBytes = temptotalB - TotalBytes;

                        byte[] buf = new byte[surplusBytes];

                        data = new byte[TotalBytes];
                        Array.Copy(tempData, 0, data, 0, TotalBytes);
                        Array.Copy(tempData, TotalBytes, buf, 0, surplusBytes);

                        tempDataLenth = tempDataLenth - TotalBytes;
                        tempData = new byte[ReceiveBufferSize];
                        buf.CopyTo(tempData, 0);

                        // A frame that fails the check also drops every remaining leftover byte,
                        // so the next Read starts from the socket.
                        if (!this.checkError(data))
                        {
                            data = null;
                            tempDataLenth = 0;
                        }
                        return;
                    }

                }

                // A partial frame is replayed into memStream. temptotalB already counts these
                // bytes, so they are not counted twice.
                if (tempDataLenth > 0) {
                    memStream.Write(tempData, 0, tempDataLenth);

                }


                while (true)
                {
                    state.eventDone.Reset();
                    Stream.BeginRead(buftemp, 0, buftemp.Length, new AsyncCallback(AsyncReadCallback), state);

                    // Stream.ReadTimeout is in milliseconds; the NetworkStream default of Infinite
                    // (-1) makes this wait forever.
                    if (!state.eventDone.WaitOne(Stream.ReadTimeout, false))
                    {
                        throw new TimeoutException();
                    }

                    if (state.exception != null) throw state.exception;

                    // A completed read of zero bytes means the peer closed the connection.
                    if (state.numberOfBytesRead == 0)
                    {
                        SysaniaCommon.Logger.Debug(string.Format("异步读取SOCKET数据长度为 0，抛出SocketException异常"));
                        throw new SocketException();
                    }
                    if (state.numberOfBytesRead > 0)
                    {
                        temptotalB +=  state.numberOfBytesRead;

                        memStream.Write(buftemp, 0, state.numberOfBytesRead);

                        // The length is computed once, from all buffered bytes, as soon as more
                        // than 6 are available.
                        if (TotalBytes == 0 && temptotalB > 6)
                        {
                            TotalBytes = getTotalLenght(memStream.ToArray());
                        }
                        
                        SysaniaCommon.Logger.Debug(string.Format("接收：{0}, 总长度:{1},实际要求总长度{2}", state.numberOfBytesRead, temptotalB,TotalBytes));
                        // Logs the raw chunk in hex only when its byte at offset 11 differs from
                        // 0x19.
                        if (state.numberOfBytesRead > 11 && buftemp[11] != 0x19)
                        {
                            SysaniaCommon.Logger.Debug(string.Format("实际接收:{0}", BitConverter.ToString(buftemp, 0, state.numberOfBytesRead)));
                        }
                        if (TotalBytes > 0 && temptotalB >= TotalBytes)
                        {
                            break;
                        }

                    }
                }

                if (temptotalB == TotalBytes){
                    data = getData(memStream, TotalBytes);
                    tempDataLenth = 0;
                    if (!this.checkError(data)) {
                        data = null;
                    }
                }
                else if (temptotalB > TotalBytes)
                {
                    
                    data = getData(memStream, TotalBytes);

                    tempDataLenth = temptotalB - TotalBytes;
                    if (tempData == null || tempData.Length < tempDataLenth)
                    {
                        tempData = new byte[Math.Max(ReceiveBufferSize, tempDataLenth)];
                    }
                    Array.Copy(memStream.ToArray(), TotalBytes, tempData, 0, tempDataLenth);

                    if (!this.checkError(data))
                    {
                        tempDataLenth = 0;
                        data = null;
                    }
                }
                else {
                    data = null;
                }

            }
        }

        /// <summary>
        /// Valid frames start with 0xAA 0x55 and end with a 4-byte CRC32 computed over all the
        /// preceding bytes.
        /// </summary>
        private bool checkError(byte[] data) {
            if (data[0] != 0xAA || data[1] != 0x55 || SysaniaCommon.CRC32.GetCRC32Str(data, 0, data.Length - 4) != BitConverter.ToUInt32(data, data.Length - 4))
            {
                SysaniaCommon.Logger.Error(string.Format("数据格式不正确：{0}", BitConverter.ToString(data)));
                return false;
            }
          return true;
        }
        
        /// <summary>
        /// Copies the first TotalBytes bytes of the accumulated stream; any later bytes are handled
        /// by the caller.
        /// </summary>
        protected byte[] getData(MemoryStream memStream, int TotalBytes) {
            byte[] resdata = new byte[TotalBytes];
            Array.Copy(memStream.ToArray(), 0, resdata, 0, TotalBytes);
            return resdata;
        }


        /// <summary>
        /// Stores either the byte count or the exception. It signals eventDone in every case, so
        /// the waiting Read always wakes and can rethrow the error.
        /// </summary>
        protected static void AsyncReadCallback(IAsyncResult ar)
        {
            SysaniaCommon.Network.AsyncReadStateObject state = ar.AsyncState as SysaniaCommon.Network.AsyncReadStateObject;
            try
            {
                state.numberOfBytesRead = state.stream.EndRead(ar);
            }
            catch (Exception ex)
            {
                state.exception = ex;
            }
            finally
            {
                state.eventDone.Set();
            }
        }

        /// <summary>
        /// Disposes the wrapped NetworkStream, which this object therefore owns.
        /// </summary>
        public void Dispose()
        {
            if (Stream != null) {
                Stream.Dispose();
            }
        }
    }
}
