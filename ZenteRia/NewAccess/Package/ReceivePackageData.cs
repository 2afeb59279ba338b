/*
 * Reassembles one message from device fragments and turns event bytes into database commands. Each
 * incoming fragment goes through addData. The raw bytes are kept, the header, package type, tunnel
 * index and lock type are taken from the first fragment, and the payload between header and 4-byte
 * CRC is stored. The return value tells the caller whether the message is complete, and only the
 * two privilege package types wait for their last fragment. generateCenterVerifyEvent and the
 * door-number helpers do not use that fragment state.
 */
using SysaniaCommon;
using SysaniaCommon.Text;
using SysaniaCommon.Thread;
using NormeTec;
using ZenteRia.Model.Event;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Network;
using ZenteRia.NewAccess.Package.Send;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ZenteRia.NewAccess.Package
{
    public class ReceivePackageData
    {
        public int id;
        public int tunnelId;

        private ushort nextPackage = 1;
        public List<string> dataBaseCommandList { get; private set; } = new List<string>();


        public ReceivePackageData()
        {
            this.dataList = new List<byte[]>();
            this.metadataDataList = new List<byte[]>();
        }
        public byte tunnelIndex
        {
            get;
            private set;
        }

        ///<summary>
        //数据列表-去掉包头和CRC
        ///</summary> 
        public List<byte[]> dataList { get; set; }

        ///<summary>
        //原数据
        ///</summary> 
        public List<byte[]> metadataDataList { get; set; }

        ///<summary>
        //当前网络对象
        ///</summary> 
        public NetworkClient client { get; set; }

        ///<summary>
        //终端设备编号
        ///</summary> 
        public UInt32 deviceId { get; set; }

        ///<summary>
        //终端设备名称
        ///</summary> 
        public String devName { get; set; }

        ///<summary>
        //数据类型 0门禁，1：电磁锁
        ///</summary> 
        public byte lockType { get; private set; }
        ///<summary>
        //数据类型
        ///</summary> 
        public PackageType packageType { get; private set; }

        ///<summary>
        //报文头
        ///</summary> 
        public byte[] header { get; private set; }

        ///<summary>
        //报文数
        ///</summary> 
        public ushort totalPackage { get; private set; }
        ///<summary>
        //报文当前数量
        ///</summary> 
        public ushort currentPackage { get; private set; }

        ///<summary>
        //命令责任对象
        ///</summary> 
        public SendBase responsiveForCmd { get; set; }

        public object tmpObj { get; set; }

        /// <summary>
        /// Fields are read at fixed header offsets: total count at 7, current index at 9, type at
        /// 11, terminal at 3 and device byte at 12, with BitConverter's byte order for the two
        /// counts.
        /// </summary>
        public Boolean addData(ref byte[] data)
        {
            // Once a multi-fragment privilege transfer is under way, a fragment of another type is
            // neither stored nor parsed; the call only reports whether the transfer already
            // reached its last fragment.
            if (packageType == PackageType.RESPONSIVE_FOR_DOWNLOAD_PRIPACK && (byte)packageType != data[11])
            {
                SysaniaCommon.Logger.Debug($"下位机上传人员指纹完成情况：总包数：{this.totalPackage} 当前包数：{this.currentPackage}");

                return this.totalPackage == this.currentPackage;
            }
            
            if (packageType == PackageType.SETTING_INFO_PRIPACK && (byte)packageType != data[11])
            {

                SysaniaCommon.Logger.Debug($"下位机同步个人权限数据接收完成情况：总包数：{this.totalPackage} 当前包数：{this.currentPackage}");
                return this.totalPackage == this.currentPackage;
            }

            
            // Raw bytes are kept before parsing, so a fragment that fails below still appears in
            // metadataDataList.
            this.metadataDataList.Add(data);

            this.totalPackage = BitConverter.ToUInt16(data, 7);
            this.currentPackage = BitConverter.ToUInt16(data, 9);
            try
            {
                // Header fields are captured once, from the first fragment stored; later fragments
                // only update the counts and add payload.
                if (this.dataList.Count == 0)//没有包，说明没有包头
                {
                    this.header = new byte[Constant.ConstBackTag.HEADERLENGTH]; ;
                    Array.Copy(data, 0, this.header, 0, Constant.ConstBackTag.HEADERLENGTH);
                    this.packageType = (PackageType)data[11];
                    this.tunnelIndex = data[3];
                    this.lockType = data[12];
                }
                // With header length H, an N-byte fragment yields N - H - 4 payload bytes. A
                // fragment shorter than H + 4 gives a negative size, which throws and is logged
                // and rethrown.
                var dataTmp = new byte[data.Length - Constant.ConstBackTag.HEADERLENGTH - 4];
                Array.Copy(data, ConstBackTag.HEADERLENGTH, dataTmp, 0, dataTmp.Length);
                this.dataList.Add(dataTmp);
                // For a privilege transfer of 3 fragments, the calls return false, false, true as
                // the current index reaches 1, 2, 3; every other type completes on each call.
                if (this.packageType == PackageType.RESPONSIVE_FOR_DOWNLOAD_PRIPACK)
                {
                    return this.totalPackage == this.currentPackage;
                }
                else if (this.packageType == PackageType.SETTING_INFO_PRIPACK)
                {
                    SysaniaCommon.Logger.Debug($"下位机同步个人权限数据接收完成情况：{this.totalPackage == this.currentPackage}" );

                    return this.totalPackage == this.currentPackage;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                SysaniaCommon.Logger.Error($"接收设备数据包异常：{e.Message}");
                throw;
            }
        }

        /// <summary>
        /// 生成中心验证事件
        /// </summary>
        /// <param name="evt"></param>
        /// <param name="tunnelIndex"></param>
        public void generateCenterVerifyEvent(NewAccessDevice device, byte[] evt,int tunnelIndex)
        {
            // Each event the factory builds from the bytes becomes one SQL command; the list is
            // cleared first so it holds only this call's commands.
            var list = ReportInfoFactory.Instance.generateEventByEventBytes(device,evt, tunnelIndex);
            dataBaseCommandList.Clear();
            foreach (var item in list)
            {
                dataBaseCommandList.Add(item.eventGenerateCommand());
            }

            if (dataBaseCommandList.Count > 0)
            {
                // The insert runs on a thread-pool thread and receives this same list instance;
                // nothing is queued when no commands were built.
                System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(DataBaseRequestHandleCenter.Instance.localInsertDataBase), dataBaseCommandList);
            }
        }

        public int getDevDoorNum()
        {
            // A zero tunnel index maps straight to door 0.
            if (this.tunnelIndex > 0)
                return this.toDeviceDoorNum(this.tunnelIndex);
            else
                return 0;
        }

        /// <summary>
        /// Maps terminal index to door number: 2 and 3 give 1, 4 and 5 give 2, 6 gives 3, 7 gives
        /// 4, 8 and 9 give 5. Every other value, including 1 and anything from 10 up, gives 0.
        /// Virtual, so a subclass can supply another mapping.
        /// </summary>
        public virtual byte toDeviceDoorNum(byte tunnelIndex)
        {
            byte doorNum = 0;
            if (tunnelIndex > 0 && tunnelIndex < 16)
            {
                switch (tunnelIndex)
                {
                    case 2:
                    case 3:
                        doorNum = 1;
                        break;
                    case 4:
                    case 5:
                        doorNum = 2;
                        break;
                    case 6:
                        doorNum = 3;
                        break;
                    case 7:
                        doorNum = 4;
                        break;
                    case 8:
                    case 9:
                        doorNum = 5;
                        break;
                    default:
                        break;
                }
            }
            return doorNum;
        }
    }
}
