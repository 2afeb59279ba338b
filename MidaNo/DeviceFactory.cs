/*
 * Turns a device table row into a device object. The "dt" column selects the class, access-device
 * rows are further split on their dID, and the chosen object then loads its own columns through
 * fillData. A null row or an unmatched type yields null.
 */
using System.Data;
using MidaNo.DeviceInfo;
using MidaNo.HY;

namespace MidaNo
{
    public class DeviceFactory
    {

        public static readonly long NewVersionFlag = 0x00FF000000000000L;
        /// <summary>
        /// 根据数据行创建对应类型的设备对象
        /// </summary>
        /// <param name="row">数据行</param>
        /// <returns>该类型有效门类型</returns>
        public static DeviceBase CreateDeviceBase(DataRow row)
        {
            DeviceBase result = null;
            if (row != null)
            {
                DeviceType dType = (DeviceType)int.Parse(row["dt"].ToString());
                if (dType == DeviceType.AccessDevice)
                {
                    // Access rows whose dID is greater than NewVersionFlag get FourGAccessDevice;
                    // all other access rows get AccessDevice.
                    if(long.Parse(row["dID"].ToString())>NewVersionFlag)
                    {
                        result = new FourGAccessDevice();
                    }
                    else
                    {
                        result = new AccessDevice();
                    }
                }
                // These are separate if statements, and only the last three are chained by else. A
                // dt of 0 gives CabinDevice.
                if (dType == 0)
                {
                    result = new CabinDevice();
                }
                if (dType == DeviceType.NewAccess)
                {
                    result = new ZenteRia.NewAccess.NewAccessDevice();
                }
                if (dType == DeviceType.XinChenCabinController)
                {
                    result = new XinChenCabinDevice();
                }
                else if (dType == DeviceType.HYCabinController)
                {
                    result = new HY.HYCabin();
                }
                else if(dType == DeviceType.YKCabinController)
                {
                    result = new YkCabinDevice();
                }
                // fillData runs on the concrete type, so each subclass loads its own columns after
                // the base ones.
                if (result != null)
                {
                    result.fillData(row);
                }
            }

            return result;
        }
    }
}
