using System;
using System.Collections.Generic;
using System.Data;
using MidaNo;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Network;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;

namespace ZenteRia.NewAccess
{
    /// <summary>
    /// A TCP access controller (DEVICE.DT = 2). Its NetworkClient dials DEVICE.IP:PORT when the
    /// device is added; DeviceManagement hooks the four delegates before that.
    /// </summary>
    public class NewAccessDevice : DeviceBase
    {
        public NewAccessDevice()
        {
            client = new NetworkClient(this);
        }

        public NetworkClient client { get; private set; }

        /// <summary>The heartbeat's status word.</summary>
        public uint status { get; set; }

        public int port { get; set; }

        /// <summary>Tunnel id (as text) -> center validation request waiting for its remote unlock.</summary>
        public Dictionary<string, int> currentRequestQueue { get; } = new Dictionary<string, int>();

        public Action<NewAccesstRequestFactoryBase> reqquestFactoryHandler;

        public event Action<NewAccessDeviceActionType, object, object> NewAccessDeviceAction;

        public Func<int, SendBase, bool> sendBasckPackageByTunnelId;

        /// <summary>(message type, popup type, di, tunnel id, text, title) to the operators' clients.</summary>
        public Action<int, int, int, int, string, string> sendSysaniaServerGenericityMsgAndSendWithInt;

        public override void fillData(DataRow row)
        {
            base.fillData(row);
            deviceType = DeviceType.NewAccess;
            port = int.Parse(row["port"].ToString());
        }

        public override void onAddDevice()
        {
            timeout = 3 * Math.Max(1, NewAccessConfig.Instance.newAccessTcpKeepLinkSeconds);
            client.start();
        }

        public override void onDeleteDevice()
        {
            client.Dispose();
        }

        public void onDeviceAction(NewAccessDeviceActionType action, object oldValue, object newValue)
        {
            NewAccessDeviceAction?.Invoke(action, oldValue, newValue);
        }

        /// <summary>Queues a package for a terminal of this controller (index 0 = all).</summary>
        public bool sendData(AccessTunnel tunnel, SendBase package)
        {
            package.header.targetTunnelIndex = tunnel.tunnelIndex;
            return client.sendData(package);
        }

        public bool sendData(int tunnelIndex, SendTunnelPackage package)
        {
            package.header.targetTunnelIndex = (byte)tunnelIndex;
            return client.sendData(package);
        }

        /// <summary>Door number (1..5) of a terminal index, 0 for none.</summary>
        public byte toDeviceDoorNum(byte tunnelIndex)
        {
            return new ReceivePackageData().toDeviceDoorNum(tunnelIndex);
        }
    }
}
