/*
 * Sends a device's combination tunnel settings. The first access_group row for the controller
 * fills a COMBO_GROUP with three five-byte arrays: id from columns r1 to r5, finger from f1 to f5,
 * and ic from ic1 to ic5. The struct is passed to the native setter. The built struct is kept in
 * combo so doUpdate can compare it with a value read back from the device.
 */
using System;
using System.Linq;

namespace MidaNo.Request
{
    /// <summary>
    /// 设置门禁的组合通道信息
    /// </summary>
    public class SendAccessGroupRequest : AccessDeviceRequestBase
    {
        /// <summary>
        /// Stays unset until SendRequest finds a row, so calling doUpdate before any send compares
        /// against a default value.
        /// </summary>
        COMBO_GROUP combo;
        public SendAccessGroupRequest(DeviceBase device) : base(device) { }

        public override string RequestName
        {
            get
            {
                return string.Format( "设置组合通道权限信息");
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            int result = 0;
            System.Data.DataTable dtGroup = localDataBase.localRequestDataTable(string.Format("SELECT * from  access_group where di={0}", controller.di), null);
            if (dtGroup != null && dtGroup.Rows.Count > 0)
            {
                combo = new COMBO_GROUP();
                combo.id = new byte[5];
                combo.ic = new byte[5];
                combo.finger = new byte[5];
                // Each cell must parse as a byte from 0 to 255; byte.Parse throws on empty or
                // out-of-range cells.
                combo.id[0] = byte.Parse(dtGroup.Rows[0]["r1"].ToString());
                combo.id[1] = byte.Parse(dtGroup.Rows[0]["r2"].ToString());
                combo.id[2] = byte.Parse(dtGroup.Rows[0]["r3"].ToString());
                combo.id[3] = byte.Parse(dtGroup.Rows[0]["r4"].ToString());
                combo.id[4] = byte.Parse(dtGroup.Rows[0]["r5"].ToString());
                combo.finger[0] = byte.Parse(dtGroup.Rows[0]["f1"].ToString());
                combo.finger[1] = byte.Parse(dtGroup.Rows[0]["f2"].ToString());
                combo.finger[2] = byte.Parse(dtGroup.Rows[0]["f3"].ToString());
                combo.finger[3] = byte.Parse(dtGroup.Rows[0]["f4"].ToString());
                combo.finger[4] = byte.Parse(dtGroup.Rows[0]["f5"].ToString());
                combo.ic[0] = byte.Parse(dtGroup.Rows[0]["ic1"].ToString());
                combo.ic[1] = byte.Parse(dtGroup.Rows[0]["ic2"].ToString());
                combo.ic[2] = byte.Parse(dtGroup.Rows[0]["ic3"].ToString());
                combo.ic[3] = byte.Parse(dtGroup.Rows[0]["ic4"].ToString());
                combo.ic[4] = byte.Parse(dtGroup.Rows[0]["ic5"].ToString());
                result = ImportDll.SetComboGroup(buffer, combo);
            }
            // Zero when the device has no access_group row.
            return result;
        }
        public bool doUpdate(COMBO_GROUP info)
        {
            return info.Equals(combo);
        }
    }
}
