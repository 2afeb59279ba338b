/*
 * Builds the device-tree reply. fillRegionTreeData queries the region table and the device table,
 * and fillData writes region rows as <sub> records and device rows as <dev> records inside one
 * DataSet. Data that is not a list of exactly two tables gives a reply with only the tags and the
 * request type.
 */
using SysaniaCommon;
using SysaniaCommon.Text;
using NormeTec;
using System.Data;
using System.Collections.Generic;

namespace MidaNo.Message
{
    public class OutputRegionTreeMessage : OutPutMessageBase
    {
        public override void fillData(object data)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.AppendLine(Header);
            sb.AppendLine(string.Format("{0}设备树{1}", RequestTypeStart, RequestTypeEnd));
           

            if (data is List<DataTable>)
            {
                List<DataTable> list = data as List<DataTable>;
                if (list != null)
                {
                    // Order matters: list[0] is read as regions and list[1] as devices, which is
                    // the order getControllerRegion adds them in.
                    if (list.Count == 2)
                    {
                        sb.AppendLine("<DataSet>");
                        // RecordName is changed on the instance and not restored, so afterwards it
                        // stays <dev>.
                        this.RecordName = "<sub>";
                        this.RecordNameEnd = "</sub>";
                        sb.Append(getDataFromDataTable(list[0]));

                        this.RecordName = "<dev>";
                        this.RecordNameEnd = "</dev>";
                        sb.Append(getDataFromDataTable(list[1]));
                        sb.AppendLine("</DataSet>");
                    }
                }
            }

            sb.AppendLine(Footer);
            this.Message = sb.ToString();
        }

        public void fillRegionTreeData()
        {
            fillData(getControllerRegion());
        }

        private List<DataTable> getControllerRegion()
        {

            List<DataTable> list = new List<DataTable>();
            DataTable regionTable = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select ai,ar,ag,kx,ky,zx,zy,zzoom from bm ", null);

            // The left join keeps devices that have no access_dev row; their access columns are
            // DBNull and render as empty tags.
            DataTable regionTabledev = DataBaseRequestHandleCenter.Instance.localRequestDataTable(
              "select addTime,updateTime, wh,whnx,whphone,whremark,other ,device.di,did,dnm,dt,ai,onl,mv,nv,kx,ky,zx,zy,zzoom,ip,DC,R1,R2,R3,R4,R5,F1,F2,F3,F4,F5,ic1,ic2,ic3,ic4,ic5,ri1,ri2,ri3,ri4,ri5,fi1,fi2,fi3,fi4,fi5,ici1,ici2,ici3,ici4,ici5,jlm1,jlm2,jlm3,jlm4,cashOutPutSecond,   cashOutPutTunnel from device left join access_dev ON ACCESS_DEV.DI=DEVICE.DI", null);

            list.Add(regionTable);
            list.Add(regionTabledev);
            return list;
        }
    }
}
