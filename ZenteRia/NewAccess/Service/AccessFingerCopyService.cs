/*
 * Reads, deletes and inserts an employee's finger-template copies in ACCESS_FINGER_COPY, keyed by
 * the employee's WI, through one shared instance and the database request center.
 */
using System.Collections.Generic;
using NormeTec;
using SysaniaCommon;
using ZenteRia.NewAccess.Model;

namespace ZenteRia.NewAccess.Service
{
    /// <summary>The server's copies of employees' finger templates (ACCESS_FINGER_COPY).</summary>
    public class AccessFingerCopyService
    {
        public static readonly AccessFingerCopyService Instance = new AccessFingerCopyService();

        private AccessFingerCopyService()
        {
        }

        public List<AccessFingerDataInfo> loadListByEmployeeWI(int wi)
        {
            // Selects all columns of every row for this WI and maps each row with
            // list<AccessFingerDataInfo>().
            return DataBaseRequestHandleCenter.Instance.localRequestDataTable("select * from ACCESS_FINGER_COPY where WI=@wi",
                new Dictionary<string, object> { { "@wi", wi } }).list<AccessFingerDataInfo>();
        }

        public bool deleteByEmployeeWI(int wi)
        {
            // Removes every template stored for this WI in one statement.
            return DataBaseRequestHandleCenter.Instance.localRequestOk("delete from ACCESS_FINGER_COPY where WI=@wi",
                new Dictionary<string, object> { { "@wi", wi } });
        }

        public bool addEmployeeFinger(AccessFingerDataInfo finger)
        {
            // fi is bound as a long; each call inserts one row, so adding the same finger twice
            // gives two rows unless the table forbids it.
            return DataBaseRequestHandleCenter.Instance.localRequestOk("insert into ACCESS_FINGER_COPY(WI,FI,FD,DATATYPE) values(@wi,@fi,@fd,@dataType)",
                new Dictionary<string, object> { { "@wi", finger.wi }, { "@fi", (long)finger.fi }, { "@fd", finger.fd }, { "@dataType", finger.dataType } });
        }
    }
}
