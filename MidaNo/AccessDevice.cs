/*
 * Models an access-control device with ten door slots, r1 to r5 for tunnels 1 to 5 and f1 to f5
 * for tunnels 6 to 10, each holding a server-side type number. fillDoor loads the slots from a
 * database row. updateDoors translates device-side numbers into server types through updateDoor
 * and then derives dc with updateDc, while toDeviceTunnel and ValidDevDoorNo map the other way.
 * Finger requests sit in their own list under the base rwlocker. A groups structure collects card
 * swipes for multi-person verification until one group is complete.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SysaniaCommon;
using MidaNo.Request;

namespace MidaNo
{

    #region 门禁设备
    public class AccessDevice : DeviceBase
    {
        /// <summary>
        /// Set by getFingerRequest when the request it takes needs an answer, and cleared when it
        /// does not. getCurrentFingerRequest hands it out and clears it.
        /// </summary>
        protected FingerRequest currentFingerRequest;
        public AccessDevice()
        {
            deviceType = DeviceType.AccessDevice;
            FingerRequestList = new List<FingerRequest>();
            
            dc = 0;
            eventRequestList = new Dictionary<int, EventRequestBase>();
            groups = new Groups();
        }

        public byte dc { get; protected set; }
        public byte r1 { get; protected set; }
        public byte r2 { get; protected set; }
        public byte r3 { get; protected set; }
        public byte r4 { get; protected set; }
        public byte r5 { get; protected set; }
        public byte f1 { get; protected set; }
        public byte f2 { get; protected set; }
        public byte f3 { get; protected set; }
        public byte f4 { get; protected set; }
        public byte f5 { get; protected set; }

        /// <summary>
        /// 指纹验证地址
        /// </summary>
        public byte[] fingerData { get; set; }
        /// <summary>
        /// 新指纹匹配仪
        /// </summary>
        public bool newFinger { get; set; }

        /// <summary>
        /// Example: ic2 = "12" with f2 = "0" gives 12, while f2 = "3" gives 3 whatever ic2 holds.
        /// DBNull reads as empty text, so an empty ic with an empty f makes byte.Parse throw. It
        /// also throws on any text that is not a whole number from 0 to 255.
        /// </summary>
        private byte getTunnel(DataRow row, int index)
        {
            //ic为空时，读f
            if (string.IsNullOrWhiteSpace(row[string.Format("ic{0}", index)].ToString()))
            {
                return byte.Parse(row[string.Format("f{0}", index)].ToString());
            }
            //ic不为空时，f不为0读f，否则读ic
            else if (row[string.Format("f{0}", index)].ToString() != "0")
            {
                return byte.Parse(row[string.Format("f{0}", index)].ToString());
            }
            return byte.Parse(row[string.Format("ic{0}", index)].ToString());
        }
        /// <summary>
        /// Loads the base device columns first, then the slots through the virtual fillDoor, so a
        /// subclass can replace how slots are read.
        /// </summary>
        public override void fillData(DataRow row)
        {
            base.fillData(row);
            fillDoor(row);
        }

        protected virtual void fillDoor(DataRow row)
        {
            dc = byte.Parse(row["dc"].ToString());
            r1 = byte.Parse(row["r1"].ToString());
            r2 = byte.Parse(row["r2"].ToString());
            r3 = byte.Parse(row["r3"].ToString());
            r4 = byte.Parse(row["r4"].ToString());
            r5 = byte.Parse(row["r5"].ToString());
            f1 = getTunnel(row, 1);
            f2 = getTunnel(row, 2);
            f3 = getTunnel(row, 3);
            f4 = getTunnel(row, 4);
            f5 = getTunnel(row, 5);
        }

        public byte[] Doors
        {
            get
            {
                // Builds a new array on each read, ordered r1 to r5 then f1 to f5, so index i
                // holds the type for tunnel i + 1 as getDoorNum reads it. Writing into the array
                // does not change the device.
                return new byte[] { r1, r2, r3, r4, r5, f1, f2, f3, f4, f5 };
            }
        }

        public bool NotOnlySmartIC
        {
            get
            {
                // Returns true as soon as any slot holds something other than 0 or 15. If every
                // slot is 0 or 15, the result is false.
                foreach (var door in Doors)
                {
                    //除去"0"和“读卡器”
                    if (door > 0 && door != 15)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public bool SmartDoor
        {
            get
            {
                return Doors.Contains<byte>(10);
            }
        }

        /// <summary>
        /// Copies the first five values of doors unchanged into one half of the slots and takes dc
        /// from the argument, with none of the translation or dc recomputation that updateDoors
        /// does. doors needs at least five entries.
        /// </summary>
        public void updateReader(byte[] doors, byte dc, bool bFinger = false)
        {
            //r1-r5保存通道1-5的配置，f1-f5保存通道6-10的配置
            //当bFinger等于true表示为指纹设备
            if (bFinger)
            {
                f1 = doors[0];
                f2 = doors[1];
                f3 = doors[2];
                f4 = doors[3];
                f5 = doors[4];
            }
            else
            {
                r1 = doors[0];
                r2 = doors[1];
                r3 = doors[2];
                r4 = doors[3];
                r5 = doors[4];
            }
            this.dc = dc;
        }

        /// <summary>
        /// 把服务端的通道号，转换成设备端的通道号
        /// </summary>
        /// <param name="serverTunnel">服务端的通道号</param>
        /// <returns>设备端的通道号</returns>
        public virtual byte toDeviceTunnel(byte serverTunnel)
        {
            //服务端通道号 1 => 设备端 5
            //服务端通道号 10 => 设备端 6
            //服务端通道号 15 => 设备端 1
            //服务端通道号 11-14 => 设备端 7-10
            //其余通道号 => 通道号/2
            byte deviceTunnel = 0;
            // Trace: 2 and 3 both give 1, 4 and 5 give 2, and so on up to 8 and 9 giving 4. A
            // value of 0, or anything from 16 up, returns 0. For device numbers 1 to 10 this
            // undoes updateDoor: device 3 is stored as 6 or 7, and both map back to 3.
            if (serverTunnel > 0 && serverTunnel < 16)
            {
                if (serverTunnel == 1)
                {
                    deviceTunnel = 5;
                }
                else if (serverTunnel == 10)
                {
                    deviceTunnel = 6;
                }
                else if (serverTunnel == 15)
                {
                    deviceTunnel = 1;
                }
                else if (serverTunnel >= 11 && serverTunnel < 15)
                {
                    deviceTunnel = (byte)(serverTunnel - 4);
                }
                else
                {
                    deviceTunnel = (byte)(serverTunnel / 2);
                }

            }
            return deviceTunnel;
        }

        /// <summary>
        /// Rewrites one half of the slots from five device-side numbers, translating each through
        /// updateDoor, then recomputes dc from all ten slots. doors must have at least five
        /// entries.
        /// </summary>
        public void updateDoors(byte[] doors, bool bFinger = false)
        {
            byte DoorConfigurationFunc = 0;
            byte DoorConfigurationFunc2 = 0;
            byte DoorConfigurationFunc3 = 0;
            byte DoorConfigurationFunc4 = 0;
            byte DoorConfigurationFunc5 = 0;
            if (bFinger)
            {
                // updateDoor reads the current Doors, including slots already written in this
                // call. This order decides whether an even or odd type is chosen. The slots being
                // replaced are cleared first, so their old types do not count.
                f1 = f2 = f3 = f4 = f5 = 0;
                updateDoor(ref DoorConfigurationFunc, doors[0]);
                f1 = DoorConfigurationFunc;
                updateDoor(ref DoorConfigurationFunc2, doors[1]);
                f2 = DoorConfigurationFunc2;
                updateDoor(ref DoorConfigurationFunc3, doors[2]);
                f3 = DoorConfigurationFunc3;
                updateDoor(ref DoorConfigurationFunc4, doors[3]);
                f4 = DoorConfigurationFunc4;
                updateDoor(ref DoorConfigurationFunc5, doors[4]);
                f5 = DoorConfigurationFunc5;
            }
            else
            {
                // The f slots are not cleared here, so their current values still count in
                // updateDoor's even/odd choice. Example: with f1 = 2, doors[0] = 1 gives r1 = 3.
                r1 = r2 = r3 = r4 = r5 = 0;
                updateDoor(ref DoorConfigurationFunc, doors[0]);
                r1 = DoorConfigurationFunc;
                updateDoor(ref DoorConfigurationFunc2, doors[1]);
                r2 = DoorConfigurationFunc2;
                updateDoor(ref DoorConfigurationFunc3, doors[2]);
                r3 = DoorConfigurationFunc3;
                updateDoor(ref DoorConfigurationFunc4, doors[3]);
                r4 = DoorConfigurationFunc4;
                updateDoor(ref DoorConfigurationFunc5, doors[4]);
                r5 = DoorConfigurationFunc5;
            }
            updateDc();
        }

        /// <summary>
        /// Sets dc from the first slot, in r1 to f5 order, whose type falls in a range: 8 or 9
        /// gives 3, 6 or 7 gives 2, and 2 to 5 gives 1. Slot order decides, not the largest type,
        /// so slots {2, 8, ...} give 1. Types 0, 1 and 10 or more are skipped, and if no slot
        /// matches, dc stays 0.
        /// </summary>
        private void updateDc()
        {
            dc = 0;
            foreach (var item in Doors)
            {
                if (item == 8 || item == 9)
                {
                    dc = 3;
                    break;
                }
                else if (item == 6 || item == 7)
                {
                    dc = 2;
                    break;
                }
                else if (item >= 2 && item <= 5)
                {
                    dc = 1;
                    break;
                }
            }
        }

        /// <summary>
        /// Mapping: device 1 to 4 becomes 2n, or 2n + 1 if a slot already holds 2n. Device 5
        /// becomes 1, 6 becomes 10, and 7 to 10 become 11 to 14. Zero and anything above 10 are
        /// copied unchanged. Example: with no slot holding 4, device 2 gives 4, and a second device
        /// 2 in the same updateDoors call then gives 5.
        /// </summary>
        private void updateDoor(ref byte desDoor, byte devDoor)
        {
            var doors = Doors;
            if (devDoor > 0 && devDoor < 11)
            {
                if (devDoor < 5)
                {
                    devDoor = (byte)(devDoor * 2);
                    if (doors.Contains<byte>(devDoor))
                    {
                        desDoor = (byte)(devDoor + 1);
                    }
                    else
                    {
                        desDoor = devDoor;
                    }
                }
                else if (devDoor == 5)
                {
                    desDoor = 1;
                }
                else if (devDoor == 6)
                {
                    desDoor = 10;
                }
                else if (devDoor >= 7 && devDoor <= 10)
                {
                    desDoor = (byte)(devDoor + 4);
                }
            }
            else
            {
                desDoor = devDoor;
            }
        }

        /// <summary>
        /// True only for tunnels 1 to 10 whose slot is non-zero, since getDoorNum returns 0 for any
        /// other tunnel.
        /// </summary>
        public bool ValidTunnel(int tunnel)
        {
            return getDoorNum(tunnel) > 0;
        }

        /// <summary>
        /// 是否有这种门类型配置
        /// </summary>
        /// <param name="doornum">门类型</param>
        /// <returns>有返回true，没有返回false</returns>
        public virtual bool ValidDevDoorNo(byte doornum)
        {
            // Checks for the server type that a device number would be stored as: 5 looks for 1, 6
            // for 10, 7 to 10 for 11 to 14, and 11 for 15. Numbers 1 to 4 look for either 2n or 2n
            // + 1, so device 3 matches 6 or 7. Any other number, including 0, gives false.
            if (doornum == 5)
            {
                return Doors.Contains<byte>(1);
            }
            else if (doornum == 6)
            {
                return Doors.Contains<byte>(10);
            }
            else if (doornum >= 7 && doornum <= 10)
            {
                return Doors.Contains<byte>((byte)(doornum + 4));
            }
            else if (doornum == 11)
            {
                return Doors.Contains<byte>(15);   
            }
            else if (doornum >= 1 && doornum <= 4)
            {
                //获取单门配置
                return Doors.Contains<byte>((byte)(doornum * 2)) || Doors.Contains<byte>((byte)((doornum * 2) + 1));
            }
            return false;
        }

        /// <summary>
        /// The parameter dc hides the property, so this.dc is the device's value, and a request of
        /// 1 is raised to 2 first. Example: with this.dc = 1, requests 0, 1 and 2 pass and 3 fails.
        /// With this.dc = 0, a request of 1 becomes 2 and fails.
        /// </summary>
        public bool ValidTail(int dc)
        {
            if (dc == 1)
            {
                dc++;
            }
            return this.dc + 1 >= dc ? true : false;
        }

        /// <summary>
        /// 通道类型
        /// </summary>
        /// <param name="tunnel">通道</param>
        /// <returns></returns>
        public virtual int getDoorNum(int tunnel)
        {
            int door = 0;
            // Tunnels 1 to 5 read r1 to r5 and tunnels 6 to 10 read f1 to f5. Any other tunnel
            // returns 0, which the callers here treat as no door.
            switch (tunnel)
            {
                case 1: door = r1; break;
                case 2: door = r2; break;
                case 3: door = r3; break;
                case 4: door = r4; break;
                case 5: door = r5; break;
                case 6: door = f1; break;
                case 7: door = f2; break;
                case 8: door = f3; break;
                case 9: door = f4; break;
                case 10: door = f5; break;
                default:
                    break;
            }
            return door;
        }

        /// <summary>
        /// Keyed by tunnel. getEventRequestByTunnel returns null for a tunnel with no entry instead
        /// of throwing.
        /// </summary>
        public Dictionary<int, EventRequestBase> eventRequestList { get; private set; }
        public EventRequestBase getEventRequestByTunnel(int tunnel)
        {
            EventRequestBase request = null;
            eventRequestList.TryGetValue(tunnel, out request);
            return request;
        }

        #region 处理指纹信息
        public List<FingerRequest> FingerRequestList { get; private set; }
        public override bool addRequest(ControllerRequestBase type)
        {
            // Finger requests go to FingerRequestList and never reach the base queue. The base
            // batch addRequest calls this override for each item, so batches are routed the same
            // way.
            if (type is FingerRequest)
            {
                return addFingerRequest(type as FingerRequest);
            }
            return base.addRequest(type);
        }

        /// <summary>
        /// Puts the request at the front, so the next getFingerRequest for its tunnel finds it
        /// before older ones. A null request is ignored and still returns true. The lock is
        /// requested before the try, so a timeout in AcquireWriterLock reaches the caller as an
        /// exception, not a false result.
        /// </summary>
        public bool InsertFingerRequest(FingerRequest request)
        {
            bool bCanAdd = true;
            if (request != null)
            {
                Logger.Debug(string.Format("{0}:插入指纹请求------{1}", deviceName, request));
                rwlocker.AcquireWriterLock(DeviceBase.waitTimeOut);
                try
                {
                    FingerRequestList.Insert(0, request);
                }
                catch
                {
                    bCanAdd = false;
                }
                finally
                {
                    rwlocker.ReleaseWriterLock();
                }
            }
            return bCanAdd;
        }

        /// <summary>
        /// Appends to the end, so requests for one tunnel are taken in the order they were added.
        /// Null and lock handling match InsertFingerRequest.
        /// </summary>
        private bool addFingerRequest(FingerRequest request)
        {
            bool bCanAdd = true;
            if (request != null)
            {
                Logger.Debug(string.Format("{0}:新增指纹请求------{1}", deviceName, request));
                rwlocker.AcquireWriterLock(DeviceBase.waitTimeOut);
                try
                {
                    FingerRequestList.Add(request);
                }
                catch
                {
                    bCanAdd = false;
                }
                finally
                {
                    rwlocker.ReleaseWriterLock();
                }
            }
            return bCanAdd;
        }

        /// <summary>
        /// Removes and returns the first request whose Tunnel matches, or null. The break right
        /// after Remove is required, because continuing a foreach over a list it has just changed
        /// would throw.
        /// </summary>
        public virtual FingerRequest getFingerRequest(int tunnel)
        {
            FingerRequest result = null;
            rwlocker.AcquireWriterLock(DeviceBase.waitTimeOut);
            try
            {
                foreach (var item in FingerRequestList)
                {
                    if (tunnel == item.Tunnel)
                    {
                        result = item;
                        FingerRequestList.Remove(item);
                        break;
                    }
                }
            }

            finally
            {
                rwlocker.ReleaseWriterLock();
            }
            // If nothing matches, currentFingerRequest keeps its previous value. A found request
            // replaces it, or clears it when no answer is needed.
            if (result != null)
            {
                Logger.Debug(string.Format("{0}:获取指纹请求------{1}", deviceName, result));
                if (result.NeedAnswerRequest)
                {
                    currentFingerRequest = result;
                }
                else
                {
                    currentFingerRequest = null;
                }
            }
            return result;
        }

        public FingerRequest getCurrentFingerRequest()
        {
            // Hands out the remembered request once; a second call returns null until
            // getFingerRequest takes another request that needs an answer.
            FingerRequest result = currentFingerRequest;
            currentFingerRequest = null;
            Logger.Debug(string.Format("{0}:获取当前指纹请求------{1},{2}", deviceName, result, (currentFingerRequest == null ? "已置空" : "未置空")));
            return result;
        }
        #endregion

        #region 远程多人验证

        public Groups groups { get; private set; }

        /// <summary>
        /// True only when tunnel equals the active group tunnel and id appears in the source list
        /// of any group.
        /// </summary>
        public bool groupsContains(long id, int tunnel)
        {
            if (tunnel == groups.tunnel)
            {
                foreach (var item in groups.srcCards)
                {
                    if (item.Value.Contains(id))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsEmpty()
        {
            return groups.tunnel == -1;
        }

        public void createGroups(DataTable data, int tunnel)
        {
            // A null or empty table leaves the current groups in place; otherwise everything is
            // cleared and rebuilt for the given tunnel.
            if (data != null && data.Rows.Count > 0)
            {
                clearGroups();
                groups.tunnel = tunnel;
                foreach (DataRow row in data.Rows)
                {
                    // Each row names a group in "mi" and a card in "id". The first row for a group
                    // also creates that group's empty list in cards, keeping the keys of cards and
                    // srcCards equal, which addToGroups relies on. Example: rows (1, 100), (1,
                    // 101), (2, 200) give srcCards {1: [100, 101], 2: [200]}.
                    int group = int.Parse(row["mi"].ToString());
                    long id = long.Parse(row["id"].ToString());
                    if (groups.srcCards.ContainsKey(group))
                    {
                        groups.srcCards[group].Add(id);
                    }
                    else
                    {
                        List<long> newGroup = new List<long>();
                        newGroup.Add(id);
                        groups.srcCards.Add(group, newGroup);
                        groups.cards.Add(group, new List<long>());
                    }
                }
            }
        }

        /// <summary>
        /// Adds the card to the collected list of each group that contains it. The active tunnel is
        /// overwritten with the caller's value.
        /// </summary>
        public bool addToGroups(long id, int tunnel)
        {
            // A card in no group is still passed to addCenterInfo but is not collected. Continuing
            // the createGroups example, addToGroups(200, t) puts 200 into group 2. That group's
            // count then equals its source count of 1, so the result is true.
            groups.addCenterInfo(tunnel, id);
            groups.tunnel = tunnel;
            foreach (var group in groups.cards)
            {
                if (groups.srcCards[group.Key].Contains(id) && !group.Value.Contains(id))
                {
                    group.Value.Add(id);
                }
            }
            return isFinished();
        }

        /// <summary>
        /// Finishes when any group's collected count equals its source count; only member cards are
        /// collected, so this means every member has swiped. The GroupVerifyInfo built here is not
        /// returned or stored.
        /// </summary>
        public bool isFinished()
        {
            foreach (var value in groups.srcCards)
            {
                if (groups.cards.ContainsKey(value.Key) && groups.cards[value.Key].Count == value.Value.Count)
                {
                    GroupVerifyInfo cards = new GroupVerifyInfo();
                    cards.tunnel = groups.tunnel;
                    foreach (var item in value.Value)
                    {
                        cards.cards.Add(item);
                    }
                    return true;
                }
            }
            return false;
        }

        public void clearGroups()
        {
            // Resets the collected lists, source lists and center info, and sets the tunnel to -1,
            // which IsEmpty reports as empty.
            Logger.Debug("远程多人验证被清空");
            groups.cards.Clear();
            groups.srcCards.Clear();
            groups.tunnel = -1;
            groups.centerInfo.Clear();
        }
        #endregion

        #region 
        public virtual int getFingerDataType(int tunnel)
        {
            return 0;
        }
        #endregion
        public virtual string getDoorName(int tunnel)
        {
            // Casts the slot type to DoorType and returns its name from EnumToString. A type of 0,
            // which every tunnel outside 1 to 10 also gets, gives an empty string.
            int doorNo = getDoorNum(tunnel);
            if (doorNo != 0)
            {
                return EnumToString.GetName((DoorType)doorNo);
            }
            else
            {
                return string.Empty;
            }
        }
    }
    #endregion
}
