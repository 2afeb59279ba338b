/*
 * Builds the region-and-device tree message. fillRegionTreeData queries regions from bm and
 * devices joined with their access rows, optionally limited to one user's privileges. It passes
 * both tables to fillData, which writes regions as <sub> records and devices as <dev> records
 * inside one <DataSet> between the header, a fixed request type and the footer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using NormeTec;
using SysaniaCommon;

namespace ZenteRia.Model.Message
{
    public class OutputRegionTreeMessage : OutPutMessageBase
    {
        public override void fillData(object data)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(Header);
            stringBuilder.AppendLine(string.Format("{0}设备树{1}", RequestTypeStart, RequestTypeEnd));
            if (data is List<DataTable>)
            {
                List<DataTable> dataList = data as List<DataTable>;
                // A DataSet is written only for a list of exactly two tables, regions first and
                // devices second. Anything else, including the empty list returned for an unknown
                // user, gives just the header, request type and footer.
                if (dataList != null && dataList.Count == 2)
                {
                    stringBuilder.AppendLine(string.Format("<DataSet>"));
                    // The row tags are swapped before each table because getDataFromDataTable
                    // reads RecordName. After the call the instance keeps the <dev> tags.
                    this.RecordName = string.Format("<sub>");
                    this.RecordNameEnd = string.Format("</sub>");
                    stringBuilder.Append(getDataFromDataTable(dataList[0]));
                    this.RecordName = string.Format("<dev>");
                    this.RecordNameEnd = string.Format("</dev>");
                    stringBuilder.Append(getDataFromDataTable(dataList[1]));
                    stringBuilder.AppendLine(string.Format("</DataSet>"));
                }
            }
            stringBuilder.AppendLine(Footer);

            Message = stringBuilder.ToString();
        }

        /// <summary>
        /// Uses the same record layout as getDataFromDataTable, but the values are written
        /// unescaped and the whole text is also logged at debug level.
        /// </summary>
        protected string getDataFromDeviceDataTable(DataTable dataTable)
        {
            #region 组装字符串
            StringBuilder stringBuilder = new StringBuilder();
            //遍历每一项
            foreach (DataRow dr in dataTable.Rows)
            {
                //一条数据
                stringBuilder.Append(this.RecordName);
                //遍历列
                foreach (DataColumn dc in dataTable.Columns)
                {
                    if (dr[dc] is byte[])
                    {
                        stringBuilder.Append(string.Format("<{0}>{1}</{0}>", dc.ColumnName, EncodeAndDecode.uuencode((byte[])dr[dc])));
                    }
                    else
                    {
                        stringBuilder.Append(string.Format("<{0}>{1}</{0}>", dc.ColumnName, dr[dc]));
                    }
                }
                stringBuilder.Append(this.RecordNameEnd + Environment.NewLine);
            }
            Logger.Debug("发送设备数据：" + stringBuilder);
            return stringBuilder.ToString();
            #endregion 组装字符串
        }

        public void fillRegionTreeData()
        {
            // This overload is unfiltered and returns every region and every device.
            fillData(getControllerRegion());
        }

        public void fillRegionTreeData(int ui)
        {
            fillData(getControllerRegion(ui));
        }

        private List<DataTable> getControllerRegion()
        {
            List<DataTable> dataList = new List<DataTable>();
            DataTable dataRegion = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select ai,ar,ag,kx,ky,zx,zy,zzoom from bm "));
            // The left joins keep devices that lack access rows, with those columns null. A device
            // with several ACCESS_TUNNEL rows appears once per row.
            DataTable dataController = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select port,addTime,updateTime, wh,whnx,whphone,whremark,other ,device.di,did,dnm,dt,ai,onl,mv,nv,kx,ky,zx,zy,zzoom,ip,DC,R1,R2,R3,R4,R5,F1,F2,F3,F4,F5,ic1,ic2,ic3,ic4,ic5,ri1,ri2,ri3,ri4,ri5,fi1,fi2,fi3,fi4,fi5,ici1,ici2,ici3,ici4,ici5,jlm1,jlm2,jlm3,jlm4,cashOutPutSecond,cashOutPutTunnel,COMMUNICATION_MODE,ACCESS_TUNNEL.* from device left join access_dev ON ACCESS_DEV.DI=DEVICE.DI left join ACCESS_TUNNEL on ACCESS_TUNNEL.di=device.di");
            dataList.Add(dataRegion);
            dataList.Add(dataController);
            return dataList;
        }

        private List<DataTable> getControllerRegion(int ui)
        {
            List<DataTable> dataList = new List<DataTable>();
            // Regions are queried before the user check and are never filtered by user.
            DataTable dataRegion = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select ai,ar,ag,kx,ky,zx,zy,zzoom from bm "));
            DataTable dataUser = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format(@"SELECT r.UI, r.UNM, r.PSW, r.RHT, r.ONL, r.VERIFY_OTHER FROM USR r where r.UI={0}", ui));
            // An unknown ui returns an empty list, so fillData writes no DataSet.
            if (dataUser == null || dataUser.Rows.Count < 1)
            {
                return dataList;
            }
            // The user name is lower-cased before comparing, so UNM Admin or ADMIN gets all
            // devices. A null UNM reads as empty and is treated as an ordinary user.
            string sql = "";
            //检查登陆用户是否是admin用户(不区分大小写)
            if ("admin".Equals(dataUser.Rows[0]["UNM"].ToString()?.ToLower()))
            {
                //超级用户输出所有数据
                sql = "select port,addTime,updateTime, wh,whnx,whphone,whremark,other ,device.di,did,dnm,dt,ai,onl,mv,nv,kx,ky,zx,zy,zzoom,ip,DC,R1,R2,R3,R4,R5,F1,F2,F3,F4,F5,ic1,ic2,ic3,ic4,ic5,ri1,ri2,ri3,ri4,ri5,fi1,fi2,fi3,fi4,fi5,ici1,ici2,ici3,ici4,ici5,jlm1,jlm2,jlm3,jlm4,cashOutPutSecond,cashOutPutTunnel,COMMUNICATION_MODE,ACCESS_TUNNEL.* from device left join access_dev ON ACCESS_DEV.DI=DEVICE.DI left join ACCESS_TUNNEL on ACCESS_TUNNEL.di=device.di";
            }
            else
            {
                //其他用户根据权限表的数据输出
                sql = string.Format(@"select port,addTime,updateTime, wh,whnx,whphone,whremark,other ,device.di,did,dnm,dt,ai,onl,mv,nv,kx,ky,zx,zy,zzoom,ip,DC,R1,R2,R3,R4,R5,F1,F2,F3,F4,F5,ic1,ic2,ic3,ic4,ic5,ri1,ri2,ri3,ri4,ri5,fi1,fi2,fi3,fi4,fi5,ici1,ici2,ici3,ici4,ici5,jlm1,jlm2,jlm3,jlm4,cashOutPutSecond,cashOutPutTunnel,COMMUNICATION_MODE,ACCESS_TUNNEL.* from device left join access_dev ON ACCESS_DEV.DI = DEVICE.DI left join ACCESS_TUNNEL on ACCESS_TUNNEL.di = device.di where DEVICE.DI in(select DI from USR_DEVICE_PRIVILEGE where USRID = {0})", ui);
            }
            // For an ordinary user, this returns only devices whose DI is listed under that user's
            // USRID in USR_DEVICE_PRIVILEGE. If none are listed, the DataSet holds no <dev>
            // records.
            DataTable dataController = DataBaseRequestHandleCenter.Instance.localRequestDataTable(sql);
            dataList.Add(dataRegion);
            dataList.Add(dataController);
            return dataList;
        }
    }
}
