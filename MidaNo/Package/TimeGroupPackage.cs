/*
 * Reads up to 16 TIMEGROUP records from an access device packet through unmanaged memory. When a
 * TimeGroupRequest is pending, the records are fed to it, the event the request reports is raised,
 * and handleRequest follows. Without such a request, the records are read and not used.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MidaNo.Package
{
    public class TimeGroupPackage : AccessPackage
    {
        public TimeGroupPackage(Byte[] buffer) : base(buffer) { }


        protected int getWorkTimes(List<TIMEGROUP> times)
        {
            // At most 16 records fit.
            const int MAX_TIME = 16;
            int MyStruct1Size = Marshal.SizeOf(typeof(TIMEGROUP));
            int count = 0;
            // Room is allocated for 16 records, so GetWorkTime must not write more.
            System.IntPtr buff = System.Runtime.InteropServices.Marshal.AllocHGlobal(MyStruct1Size * MAX_TIME);
            times.Clear();
            count = ImportDll.GetWorkTime(buffer, this.packageOldLength, buff);

            for (int i = 0; i < count; i++)
            {
                System.IntPtr currentPoint = new System.IntPtr(buff.ToInt64() + i * MyStruct1Size);
                TIMEGROUP t = (TIMEGROUP)Marshal.PtrToStructure(currentPoint, typeof(TIMEGROUP));
                times.Add(t);
            }
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buff);
            return count;
        }

        protected override void handlePackage()
        {
            List<TIMEGROUP> combolist = new List<TIMEGROUP>();
            if (getWorkTimes(combolist) > 0)
            {
                //是否请求更新时间组
                Request.TimeGroupRequest request = currentDevice.getCurrentRequest(false) as Request.TimeGroupRequest;
                if (request != null)
                {
                    foreach (TIMEGROUP combo in combolist)
                    {
                        // Checking stops at the first record the request rejects.
                        if (!request.handleTimeGroup(combo))
                        {
                            break;
                        }
                    }
                    // request.CurrentEvent decides which outcome event is raised.
                    this.generateEvent(request.CurrentEvent, -1);
                    this.handleRequest();
                }
            }
        }
    }
}
