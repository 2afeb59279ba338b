using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NormeTec;
using SysaniaCommon;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.PackageHandler;
using ZenteRia.NewAccess.Service;

namespace ZenteRia.NewAccess.Network
{
    /// <summary>
    /// The TCP link to one controller. The server dials the device's ip:port, registers, and then
    /// reads frames (AccessNetStream) and hands each complete reply to its handler
    /// (PakcageHandlerManagement). Commands wait in a queue and go out one at a time: the next is
    /// sent when a reply allows it (setCanExeNextComm / sendNextInstruction); a command split into
    /// several frames sends its further frames as the device acks them (unfinishedDatas).
    /// Acks go out at once (sendRightNowPackage). Every newAccessTcpKeepLinkSeconds a SendQueryDevice
    /// keeps the link; after three periods without a frame the link is closed and dialled again.
    /// </summary>
    public class NetworkClient : IDisposable
    {
        private const int ReconnectMilliseconds = 5000;
        private readonly List<SendBase> queue = new List<SendBase>();
        private readonly object writeLock = new object();
        private readonly ManualResetEvent disposedEvent = new ManualResetEvent(false);
        private volatile bool canExeNextComm = true;
        private volatile bool disposed;
        private TcpStatusObject tcp;
        private AccessNetStream stream;
        private Timer keepLinkTimer;
        private DateTime lastReceived;
        private ReceivePackageData receiving;

        public NetworkClient(NewAccessDevice device)
        {
            currentDev = device;
        }

        public NewAccessDevice currentDev { get; private set; }

        /// <summary>Terminal index -> TUNNEL_ID of the tunnels this controller has reported.</summary>
        public Dictionary<byte, int> tunelIndexDic { get; } = new Dictionary<byte, int>();

        public TunnelIndexValidDic tunnelIndexDicvalid { get; } = new TunnelIndexValidDic();

        /// <summary>Terminal index -> packet type -> frames of a split command not yet sent.</summary>
        public ConcurrentDictionary<byte, Dictionary<byte, UnfinishedDatas>> unfinishedDatas { get; } = new ConcurrentDictionary<byte, Dictionary<byte, UnfinishedDatas>>();

        /// <summary>The command the device's next replies answer (ReceivePackageData.responsiveForCmd).</summary>
        public SendBase currentSendPackage { get; set; }

        /// <summary>The terminal id the register ack gave the server (header byte 3 of what it sends).</summary>
        public int srcTunnelid { get; private set; }

        public bool connected => stream != null;

        /// <summary>Starts dialling the controller (again after each loss) on a thread of its own.</summary>
        public void start()
        {
            new Thread(run) { IsBackground = true, Name = "NewAccess " + currentDev.deviceName }.Start();
        }

        public void updateSrcTunnelId(byte id)
        {
            srcTunnelid = id;
        }

        public void setCanExeNextComm(bool canExe)
        {
            canExeNextComm = canExe;
        }

        /// <summary>Queues a command; it goes out now if no command is waiting for its reply.</summary>
        public bool sendData(SendBase package)
        {
            lock (queue) queue.Add(package);
            sendNextInstruction();
            return connected;
        }

        /// <summary>Sends the next queued command, unless one still waits for its reply (force sends anyway).</summary>
        public SendBase sendNextInstruction(bool force = false)
        {
            SendBase next;
            lock (queue)
            {
                if ((!force && !canExeNextComm) || queue.Count == 0 || !connected) return null;
                next = queue[0];
                queue.RemoveAt(0);
                canExeNextComm = false;
            }
            currentSendPackage = next;
            List<byte[]> frames = frame(next);
            if (frames.Count > 1)
            {
                var pending = unfinishedDatas.GetOrAdd(next.header.targetTunnelIndex, key => new Dictionary<byte, UnfinishedDatas>());
                lock (pending) pending[(byte)next.packType] = new UnfinishedDatas { packgetType = (byte)next.packType, dataList = frames, sendIndex = 1 };
            }
            if (frames.Count > 0) write(frames[0]);
            return next;
        }

        /// <summary>Sends the next frame of a split command after the device acked the previous one.</summary>
        public void sendUnFinishedData(byte tunnelIndex, byte type)
        {
            if (unfinishedDatas.TryGetValue(tunnelIndex, out var pending) && pending.TryGetValue(type, out var data) && !data.isFinished)
            {
                write(data.dataList[data.sendIndex]);
                data.sendIndex++;
            }
        }

        /// <summary>Sends a package at once, ahead of the queue (acks, register, keep-link).</summary>
        public void sendRightNowPackage(SendBase package)
        {
            foreach (byte[] data in frame(package)) write(data);
        }

        /// <summary>Forgets the commands queued for a terminal that answered busy, and frees the queue.</summary>
        public void resetControlForTunnel(byte tunnelIndex)
        {
            lock (queue) queue.RemoveAll(p => p.header.targetTunnelIndex == tunnelIndex);
            unfinishedDatas.TryRemove(tunnelIndex, out _);
            canExeNextComm = true;
        }

        public void Dispose()
        {
            disposed = true;
            disposedEvent.Set();
            closeLink();
        }

        private List<byte[]> frame(SendBase package)
        {
            package.header.srcTunnelIndex = (byte)srcTunnelid;
            package.header.deviceId = (uint)currentDev.deviceID;
            return package.getSendDatas();
        }

        private void write(byte[] data)
        {
            try
            {
                lock (writeLock) stream?.Stream.Write(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                Logger.Info(string.Format("设备{0} 发送失败：{1}", currentDev.deviceName, ex.Message));
                closeLink();
            }
        }

        private void run()
        {
            while (!disposed)
            {
                try
                {
                    connect();
                    while (!disposed)
                    {
                        stream.Read(out byte[] data);
                        if (data == null) continue; // bad flag or CRC: dropped
                        lastReceived = DateTime.Now;
                        currentDev.keepLink();
                        try
                        {
                            received(data);
                        }
                        catch (Exception ex)
                        {
                            // a reply its handler cannot take ends that reply, not the link
                            receiving = null;
                            Logger.Exception(string.Format("设备{0} 处理数据包失败：{1}", currentDev.deviceName, BitConverter.ToString(data)), ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (!disposed) Logger.Info(string.Format("设备{0} {1}:{2} 连接断开：{3}", currentDev.deviceName, currentDev.ip, currentDev.port, ex.Message));
                }
                closeLink();
                disposedEvent.WaitOne(ReconnectMilliseconds);
            }
        }

        private void connect()
        {
            tcp = new TcpStatusObject();
            tcp.tcpClent.Connect(currentDev.ip, currentDev.port);
            lastReceived = DateTime.Now;
            receiving = null;
            srcTunnelid = 0;
            canExeNextComm = true;
            stream = new AccessNetStream(tcp.tcpClent.GetStream());
            int period = Math.Max(1, NewAccessConfig.Instance.newAccessTcpKeepLinkSeconds) * 1000;
            keepLinkTimer = new Timer(keepLink, null, period, period);
            sendRightNowPackage(new SendRegisterPackage());
        }

        private void keepLink(object state)
        {
            int period = Math.Max(1, NewAccessConfig.Instance.newAccessTcpKeepLinkSeconds);
            if ((DateTime.Now - lastReceived).TotalSeconds > 3 * period)
            {
                Logger.Info(string.Format("设备{0} {1} 秒未收到数据，重新连接", currentDev.deviceName, 3 * period));
                closeLink();
                return;
            }
            sendRightNowPackage(new SendQueryDevice());
        }

        private void closeLink()
        {
            AccessNetStream old;
            lock (writeLock)
            {
                old = stream;
                stream = null;
            }
            keepLinkTimer?.Dispose();
            keepLinkTimer = null;
            if (old == null) return;
            old.Dispose();
            tcp?.tcpClent.Close();
            lock (queue) queue.Clear();
            unfinishedDatas.Clear();
            if (currentDev.Online)
            {
                currentDev.Online = false;
                DataBaseRequestHandleCenter.Instance.localRequestOk(currentDev.generalOnlineOfflineCmd(0));
                AccessTunnelService.Instance.updateAllTunnelOnLineSign(0, currentDev.di);
            }
        }

        /// <summary>Collects the frames of one reply and hands the complete reply to its handler.</summary>
        private void received(byte[] data)
        {
            if (receiving == null) receiving = new ReceivePackageData();
            if (!receiving.addData(ref data)) return;
            ReceivePackageData package = receiving;
            receiving = null;
            package.client = this;
            package.id = currentDev.di;
            package.deviceId = (uint)currentDev.deviceID;
            package.devName = currentDev.deviceName;
            package.responsiveForCmd = currentSendPackage;
            package.tunnelId = tunnelOf(package.tunnelIndex, package.lockType);
            if (package.packageType == PackageType.ACK_Register) register(package);
            PakcageHandlerManagement.Instance.getHandler(package.packageType).handlePackage(package);
        }

        /// <summary>The ACCESS_TUNNEL of a terminal index of this controller, added when it is new.</summary>
        private int tunnelOf(byte tunnelIndex, byte lockType)
        {
            if (tunnelIndex == 0) return 0;
            lock (tunelIndexDic)
            {
                if (tunelIndexDic.TryGetValue(tunnelIndex, out int id)) return id;
                AccessTunnel tunnel = AccessTunnelService.Instance.getTunelByIdAndTunnelId(currentDev.di, tunnelIndex);
                id = tunnel != null ? tunnel.id : AccessTunnelService.Instance.addTunnel(new AccessTunnel { devId = currentDev.di, tunnelIndex = tunnelIndex, lockType = lockType });
                if (id > 0) tunelIndexDic[tunnelIndex] = id;
                return id;
            }
        }

        /// <summary>
        /// The register ack names the controller's physical id (header bytes 13-16). A new id is
        /// stored in DEVICE.DID; an id another DEVICE row already holds leaves deviceId 0, which
        /// RegisterHandler reports as a duplicate. A non-zero terminal id in the body puts the
        /// device online.
        /// </summary>
        private void register(ReceivePackageData package)
        {
            uint did = BitConverter.ToUInt32(package.header, 13);
            if (did != 0 && did != currentDev.deviceID)
            {
                var parms = new Dictionary<string, object> { { "@did", (long)did }, { "@di", currentDev.di } };
                var other = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select DI from DEVICE where DID=@did and DI<>@di", parms);
                if (other.hasRows())
                {
                    package.deviceId = 0;
                    return;
                }
                DataBaseRequestHandleCenter.Instance.localRequestOk("update DEVICE set DID=@did where DI=@di", parms);
                long old = currentDev.deviceID;
                currentDev.deviceID = did;
                package.deviceId = did;
                currentDev.onDeviceAction(NewAccessDeviceActionType.UpdateDevDID, old, currentDev.deviceID);
            }
            if (package.dataList.Count > 0 && package.dataList[0].Length > 0 && package.dataList[0][0] != 0)
            {
                currentDev.Register();
                DataBaseRequestHandleCenter.Instance.localRequestOk(currentDev.generalOnlineOfflineCmd(1));
            }
        }
    }
}
