// Stand-in for the maker's common library (outside code), written from its callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SysaniaCommon.Network
{
    /// <summary>
    /// A TCP server that listens from its constructor (throws when the port is taken). Every
    /// accepted client is served on a thread of its own by OnThreadTaskRequest(client, EventArgs.Empty);
    /// when the handler returns or throws, the client is closed and leaves getClients().
    /// </summary>
    public class TcpListenerPlus
    {
        public delegate void ThreadTaskRequest(object sender, EventArgs e);

        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly ManualResetEvent handlerAdded = new ManualResetEvent(false);
        private ThreadTaskRequest handlers;
        private volatile bool stopped;

        public event ThreadTaskRequest OnThreadTaskRequest
        {
            add { lock (clients) handlers += value; handlerAdded.Set(); }
            remove { lock (clients) handlers -= value; }
        }

        public TcpListenerPlus(IPAddress address, int port)
        {
            listener = new TcpListener(address, port);
            listener.Start();
            new System.Threading.Thread(AcceptLoop) { IsBackground = true, Name = "TcpListenerPlus " + port }.Start();
        }

        /// <summary>A snapshot of the connected clients.</summary>
        public IEnumerable<TcpClient> getClients()
        {
            lock (clients) return clients.ToArray();
        }

        /// <summary>Stops accepting and closes every client.</summary>
        public void Stop()
        {
            stopped = true;
            listener.Stop();
            foreach (TcpClient client in getClients()) client.Close();
        }

        private void AcceptLoop()
        {
            while (!stopped)
            {
                try
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients) clients.Add(client);
                    new System.Threading.Thread(() => Serve(client)) { IsBackground = true, Name = "TcpListenerPlus client" }.Start();
                }
                catch (Exception ex)
                {
                    if (stopped) return;
                    Logger.Exception("TcpListenerPlus accept", ex);
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        private void Serve(TcpClient client)
        {
            string peer = "?";
            try
            {
                peer = client.Client.RemoteEndPoint?.ToString();
                // A client accepted before the owner attached its handler waits a little for it.
                handlerAdded.WaitOne(5000);
                ThreadTaskRequest handler;
                lock (clients) handler = handlers;
                handler?.Invoke(client, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Logger.Debug(string.Format("TcpListenerPlus: client {0} ended: {1}", peer, ex.Message));
            }
            finally
            {
                lock (clients) clients.Remove(client);
                client.Close();
            }
        }
    }

    /// <summary>
    /// Message framing over a client's NetworkStream: each message is a 4-byte big-endian body
    /// length followed by the body (text as UTF-8). The key is accepted for the callers and not used
    /// by this plain framing. Dispose leaves the NetworkStream and the socket open: the program wraps
    /// one long-lived connection in a short-lived instance for every push.
    /// </summary>
    public class NetworkStreamPlus : IDisposable
    {
        private const int MaxMessage = 64 * 1024 * 1024;

        public int ReceiveBufferSize = 1024 * 10;

        /// <summary>Bytes already received that belong to the next message (used by subclasses with
        /// their own framing), and how many of them are valid.</summary>
        protected byte[] tempData;
        protected int tempDataLenth;

        public NetworkStream Stream { get; protected set; }

        public NetworkStreamPlus(NetworkStream stream) : this(stream, null) { }

        public NetworkStreamPlus(NetworkStream stream, string key)
        {
            Stream = stream ?? throw new ArgumentNullException(nameof(stream));
            tempData = new byte[ReceiveBufferSize];
        }

        /// <summary>Blocks for one whole message; throws when the peer closes or the read fails.</summary>
        public virtual void Read(out byte[] data)
        {
            byte[] head = ReadExactly(4);
            int length = head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3];
            if (length < 0 || length > MaxMessage) throw new IOException("Bad message length " + length);
            data = ReadExactly(length);
        }

        public virtual void Read(out string text)
        {
            Read(out byte[] data);
            text = data == null ? null : Encoding.UTF8.GetString(data);
        }

        /// <summary>Sends size bytes of buffer as one message, in a single write under a lock on the
        /// shared NetworkStream so concurrent writers do not interleave.</summary>
        public virtual void Write(byte[] buffer, int offset, int size)
        {
            byte[] frame = new byte[size + 4];
            frame[0] = (byte)(size >> 24);
            frame[1] = (byte)(size >> 16);
            frame[2] = (byte)(size >> 8);
            frame[3] = (byte)size;
            Array.Copy(buffer, offset, frame, 4, size);
            lock (Stream) Stream.Write(frame, 0, frame.Length);
        }

        public void Write(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text ?? "");
            Write(data, 0, data.Length);
        }

        /// <summary>The first totalBytes of ms as a new array.</summary>
        protected byte[] getData(MemoryStream ms, int totalBytes)
        {
            byte[] result = new byte[totalBytes];
            Array.Copy(ms.ToArray(), result, totalBytes);
            return result;
        }

        /// <summary>Completes a Stream.BeginRead whose state is an AsyncReadStateObject.</summary>
        protected static void AsyncReadCallback(IAsyncResult ar)
        {
            var state = (AsyncReadStateObject)ar.AsyncState;
            try { state.numberOfBytesRead = state.stream.EndRead(ar); }
            catch (Exception ex) { state.exception = ex; }
            finally { state.eventDone.Set(); }
        }

        /// <summary>Completes a Stream.BeginWrite whose state is an AsyncWriteStateObject.</summary>
        protected static void AsyncWriteCallback(IAsyncResult ar)
        {
            var state = (AsyncWriteStateObject)ar.AsyncState;
            try { state.stream.EndWrite(ar); }
            catch (Exception ex) { state.exception = ex; }
            finally { state.eventDone.Set(); }
        }

        /// <summary>Leaves the stream and socket open (they belong to the TcpClient).</summary>
        public void Dispose() { }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            for (int got = 0; got < count;)
            {
                int n = Stream.Read(buffer, got, count - got);
                if (n <= 0) throw new SocketException((int)SocketError.ConnectionReset);
                got += n;
            }
            return buffer;
        }
    }

    public class AsyncReadStateObject
    {
        public ManualResetEvent eventDone;
        public Stream stream;
        public Exception exception;
        public int numberOfBytesRead;
    }

    public class AsyncWriteStateObject
    {
        public ManualResetEvent eventDone;
        public Stream stream;
        public Exception exception;
    }
}
