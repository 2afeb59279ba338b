/*
 * Reads privilege-group MULTICARD records from an access device packet, first into unmanaged
 * memory and then into a list. With a PrivilegeGroupRequest pending, the records are checked
 * against it, and an OK or failed event is raised before handleRequest. Otherwise each record is
 * disabled and inserted into the device's temporary privilege-group table.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ZenteRia.Model.Event;

namespace MidaNo.Package
{
    public class PriGroupPackage : AccessPackage
    {
        public PriGroupPackage(Byte[] buffer) : base(buffer) { }

        protected int getGroupList(List<MULTICARD> grouplist)
        {
            const int MAX_GROUP = 32;
            int MyStruct1Size = Marshal.SizeOf(typeof(MULTICARD));
            int count = 0;
            // Room is allocated for 32 records, so the native call must not write more.
            System.IntPtr buff = System.Runtime.InteropServices.Marshal.AllocHGlobal(MyStruct1Size * MAX_GROUP);
            grouplist.Clear();
            // The native call gets the packet and packageOldLength and returns the number of
            // records written.
            count = ImportDll.GetMultiCards(buffer, this.packageOldLength, buff);

            for (int i = 0; i < count; i++)
            {
                // Records sit back to back, e.g. record 2 starts 2 × MyStruct1Size bytes in.
                System.IntPtr currentPoint = new System.IntPtr(buff.ToInt64() + i * MyStruct1Size);
                MULTICARD t = (MULTICARD)Marshal.PtrToStructure(currentPoint, typeof(MULTICARD));
                grouplist.Add(t);
            }
            // The block is freed only after every record has been copied out.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buff);
            return count;
        }

        protected override void handlePackage()
        {
            List<MULTICARD> combolist = new List<MULTICARD>();
            if (getGroupList(combolist) > 0)
            {
                //是否请求更新权限组
                Request.PrivilegeGroupRequest request = currentDevice.getCurrentRequest(false) as Request.PrivilegeGroupRequest;
                if (request != null)
                {
                    Boolean issuc = false;
                    // Stops at the first record the request rejects, so issuc is true only when
                    // every record was accepted.
                    foreach (MULTICARD combo in combolist)
                    {
                        issuc = request.handlePrigroup(combo);
                        if (!issuc)
                        {
                            break;
                        }
                    }

                    if (issuc)
                    {
                        this.generateEvent(GenerateEventType.UpdatePriGroupOK);
                    }
                    else
                    {
                        this.generateEvent(GenerateEventType.UpdatePriGroupFaild);
                    }
                    this.handleRequest();
                }
                else
                {
                    readingbackPriGroup(combolist);
                }
            }
        }

        /// <summary>
        /// 读取权限组合
        /// </summary>
        /// <param name="combolist"></param>
        private void readingbackPriGroup(List<MULTICARD> combolist)
        {
            foreach (MULTICARD item in combolist)
            {
                // disable runs on each record before its insert command is built.
                item.disable();
                localDataBase.localRequestOk(item.getInsertIntoTempPriGroupCommand(currentDevice.di), null);
            }
        }
    }
}
