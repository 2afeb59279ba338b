/*
 * Builds the XML reply messages for a request/response protocol about people, photos, doors and
 * events. Each public get method returns one MESSAGE element with NAME, TYPE="RSP" and SEQNO
 * attributes, preceded by a gb2312 declaration. The single Instance keeps one XmlDocument per
 * message kind. The first call builds the tree; later calls only rewrite SEQNO through updateSEQ
 * and the child texts. Employee and photo replies read the EMPLOYEE table. Door replies find a
 * device by a hex id taken from DoorNo, map the door and command to a numeric code, insert a
 * command row into cht or TUNNEL_CMD depending on the device's DT, and publish that SQL when the
 * insert succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using SysaniaCommon.Events;
using ZenteRia.Events;
using SysaniaCommon;
using NormeTec;
using System.Data;

namespace ZenteRia.DahuaAcess
{
    /// <summary>
    /// Holds the cached reply documents and the door/command code tables. Each get method returns a
    /// fresh string from InnerXml, so a string already handed out does not change when the shared
    /// document is rewritten on the next call.
    /// </summary>
    public class XMLManagementDahua
    {
        /// <summary>
        /// The constructor is private, so this is the only instance and every caller shares the
        /// cached documents below.
        /// </summary>
        public static readonly XMLManagementDahua Instance = new XMLManagementDahua();

        /// <summary>
        /// One document per reply kind, null until its get method first runs. From then on the
        /// element set and order stay fixed and only texts and SEQNO are overwritten.
        /// </summary>
        private XmlDocument authXml;
        private XmlDocument keepLinkXml;
        private XmlDocument empXml;
        private XmlDocument photoXml;
        private XmlDocument openDoorXml;
        private XmlDocument remoteXml;
        private XmlDocument statusXml;
        private XmlDocument eventXml;

        private XMLManagementDahua()
        {

        }

        /// <summary>
        /// Rewrites SEQNO on the root MESSAGE element so a cached reply echoes the current request
        /// number. It must only be called on a document already built by its get method; on a
        /// document without a MESSAGE root, the as-cast yields null and SetAttribute throws.
        /// </summary>
        private void updateSEQ(XmlDocument doc, string seq)
        {
            (doc.SelectSingleNode("MESSAGE") as XmlElement).SetAttribute("SEQNO", seq);
        }

        // 根据传入的CMD生成对应的XML消息体
        public string getAuthXml(string REQ, string pwd)
        {
            // Result is set to "0" once when the document is built and never changed afterwards,
            // so every AUTH reply differs only in SEQNO.
            if (authXml == null)
            {
                authXml = new XmlDocument();
                // The declaration only labels the text. The returned value is a .NET string, so
                // whatever writes it out chooses the actual bytes.
                XmlNode node = authXml.CreateXmlDeclaration("1.0", "gb2312", null);
                authXml.AppendChild(node);

                XmlElement msgElement = authXml.CreateElement("MESSAGE");
                msgElement.SetAttribute("NAME", "AUTH");
                msgElement.SetAttribute("TYPE", "RSP");       
                msgElement.SetAttribute("SEQNO", REQ);
                authXml.AppendChild(msgElement);

                XmlElement resultElement = authXml.CreateElement("Result");
                resultElement.InnerText = "0";               
                msgElement.AppendChild(resultElement);
            }
            else
            {
                updateSEQ(authXml, REQ);
            }

            // XmlDocument.InnerXml includes the declaration node. For REQ "7" the result is <?xml
            // version="1.0" encoding="gb2312"?><MESSAGE NAME="AUTH" TYPE="RSP"
            // SEQNO="7"><Result>0</Result></MESSAGE>.
            return authXml.InnerXml;
        }


        // 根据传入的CMD生成心跳链接的XML消息体
        public string getKeepLinkXml(string REQ)
        {

            if (keepLinkXml == null)
            {
                keepLinkXml = new XmlDocument();
                XmlNode node = keepLinkXml.CreateXmlDeclaration("1.0", "gb2312", null);
                keepLinkXml.AppendChild(node);

                XmlElement msgElement = keepLinkXml.CreateElement("MESSAGE");
                // The heartbeat reply has no child elements, only the text NULL inside MESSAGE,
                // e.g. <MESSAGE NAME="ACTIVE" TYPE="RSP" SEQNO="3">NULL</MESSAGE>.
                msgElement.InnerText = "NULL";
                msgElement.SetAttribute("NAME", "ACTIVE");
                msgElement.SetAttribute("TYPE", "RSP");
                msgElement.SetAttribute("SEQNO", REQ);
                keepLinkXml.AppendChild(msgElement);
            }
            else
            {
                updateSEQ(keepLinkXml, REQ);
            }

            return keepLinkXml.InnerXml;
        }


        /// <summary>
        /// Looks up one employee by number and returns GETEMPDATA with EmpNo, EmpName, CardNo,
        /// DeptName and MobilePhone. For a blank id, or an id with no row, no lookup result is
        /// used: all data fields stay empty and EmpNo still echoes the given id.
        /// </summary>
        public string getEmplooyeeXml(string REQ, string employeeId)
        {
            string dataEmployeeName = string.Empty;
            string dataCardNo = string.Empty;
            string dataDeptName = string.Empty;
            string dataMobilePhone = string.Empty;

                if (!string.IsNullOrWhiteSpace(employeeId))
                {
                    // Single quotes in the id are doubled so they stay inside the SQL literal; for
                    // example, O'Neil becomes O''Neil. The left join keeps employees that have no
                    // ids row with BFINGER '2', and for them ID comes back NULL.
                    DataTable dataTalbe = DataBaseRequestHandleCenter.Instance.localRequestDataTable(
                string.Format(
            @"select NM, DPT,WRK,CPN,PHN,ID from EMPLOYEE left join ids on EMPLOYEE.wi=ids.wi and ids.BFINGER='2' where NUM='{0}'",
            employeeId.Replace("'", "''")), null);
                    if (dataTalbe != null && dataTalbe.Rows.Count > 0)
                    {
                        // Only the first returned row is used. If the join yields several ids rows
                        // for one employee, the card number comes from whichever row the database
                        // returns first.
                        dataEmployeeName = dataTalbe.Rows[0]["NM"].ToString();
                        // A NULL column arrives as DBNull, whose ToString is empty, so a missing
                        // card, department or phone gives an empty element rather than an error.
                        dataCardNo = dataTalbe.Rows[0]["ID"] != null ? dataTalbe.Rows[0]["ID"].ToString() : "";
                        dataDeptName = dataTalbe.Rows[0]["DPT"] != null ? dataTalbe.Rows[0]["DPT"].ToString() : "";
                        // MobilePhone is filled from column CPN; PHN and WRK are selected but not
                        // put into the reply.
                        dataMobilePhone = dataTalbe.Rows[0]["CPN"] != null ? dataTalbe.Rows[0]["CPN"].ToString() : "";
                    }
                }

            if (empXml == null)
            {
                empXml = new XmlDocument();
                XmlNode node = empXml.CreateXmlDeclaration("1.0", "gb2312", null);
                empXml.AppendChild(node);

                XmlElement msgElement = empXml.CreateElement("MESSAGE");
                msgElement.SetAttribute("NAME", "GETEMPDATA");
                msgElement.SetAttribute("TYPE", "RSP");
                msgElement.SetAttribute("SEQNO", REQ);
                empXml.AppendChild(msgElement);

                XmlElement empElement = empXml.CreateElement("EmpNo");

                empElement.InnerText = employeeId;
                msgElement.AppendChild(empElement);

                XmlElement empNameElement = empXml.CreateElement("EmpName");                
                empNameElement.InnerText = dataEmployeeName;
                msgElement.AppendChild(empNameElement);

                XmlElement CardNoElement = empXml.CreateElement("CardNo");
                CardNoElement.InnerText = dataCardNo;
                msgElement.AppendChild(CardNoElement);

                XmlElement DeptNameElement = empXml.CreateElement("DeptName");             
                DeptNameElement.InnerText = dataDeptName;
                msgElement.AppendChild(DeptNameElement);

                XmlElement MobilePhoneElement = empXml.CreateElement("MobilePhone");                
                MobilePhoneElement.InnerText = dataMobilePhone;
                msgElement.AppendChild(MobilePhoneElement);

            }
            else
            {
                updateSEQ(empXml, REQ);
                // The cached document already holds the five children in build order, so each is
                // found by name and only its text is replaced.
                empXml.SelectSingleNode("MESSAGE").SelectSingleNode("EmpNo").InnerText = employeeId;
                empXml.SelectSingleNode("MESSAGE").SelectSingleNode("EmpName").InnerText = dataEmployeeName;
                empXml.SelectSingleNode("MESSAGE").SelectSingleNode("CardNo").InnerText = dataCardNo;
                empXml.SelectSingleNode("MESSAGE").SelectSingleNode("DeptName").InnerText = dataDeptName;
                empXml.SelectSingleNode("MESSAGE").SelectSingleNode("MobilePhone").InnerText = dataMobilePhone;
            }

            return empXml.InnerXml;
        }


        /// <summary>
        /// Returns GETEMPPHOTO with the employee's photo column passed through
        /// EncodeAndDecode.uuencode. Length is "0" and PhotoData is empty when the id is blank, no
        /// row matches, or the photo is NULL.
        /// </summary>
        public string getPhotoXml(string REQ, string employeeId)
        {
            string dataLength = "0";
            string dataPhotoData = string.Empty;

                if (!string.IsNullOrWhiteSpace(employeeId))
                {
                    DataTable dataTalbe = DataBaseRequestHandleCenter.Instance.localRequestDataTable(
                string.Format(@"select PHT  from EMPLOYEE   where NUM='{0}'",employeeId.Replace("'", "''")), null);
                    if (dataTalbe != null && dataTalbe.Rows.Count > 0)
                    {                        
                        // A NULL PHT reads as DBNull with empty ToString and is skipped. A stored
                        // byte array's ToString is its type name, which is never blank, so any
                        // non-NULL value goes on to the cast.
                        if (dataTalbe.Rows[0]["PHT"] != null && !string.IsNullOrWhiteSpace(dataTalbe.Rows[0]["PHT"].ToString()))
                        {
                             // The cast needs the column to arrive as byte[]; any other stored
                             // type makes it throw.
                             dataPhotoData = EncodeAndDecode.uuencode((byte[])dataTalbe.Rows[0]["PHT"]);
                            // Length counts characters of the encoded text, not raw photo bytes.
                            // An encoded string of 1200 characters gives Length "1200".
                            dataLength = dataPhotoData.Length.ToString();
                        }
                    }
                }

            if (photoXml == null)
            {
                photoXml = new XmlDocument();
                XmlNode node = photoXml.CreateXmlDeclaration("1.0", "gb2312", null);
                photoXml.AppendChild(node);

                XmlElement msgElement = photoXml.CreateElement("MESSAGE");
                msgElement.SetAttribute("NAME", "GETEMPPHOTO");
                msgElement.SetAttribute("TYPE", "RSP");
                msgElement.SetAttribute("SEQNO", REQ);
                photoXml.AppendChild(msgElement);

                XmlElement empElement = photoXml.CreateElement("EmpNo");

                empElement.InnerText = employeeId;
                msgElement.AppendChild(empElement);

                XmlElement lengthElement = photoXml.CreateElement("Length");
                lengthElement.InnerText = dataLength;
                msgElement.AppendChild(lengthElement);

                XmlElement photoDataElement = photoXml.CreateElement("PhotoData");
                photoDataElement.InnerText = dataPhotoData;
                msgElement.AppendChild(photoDataElement);     
            }
            else
            {
                updateSEQ(photoXml, REQ);
                photoXml.SelectSingleNode("MESSAGE").SelectSingleNode("EmpNo").InnerText = employeeId;
                // PhotoData is written before Length here, but the order of the elements in the
                // output stays EmpNo, Length, PhotoData as first built.
                photoXml.SelectSingleNode("MESSAGE").SelectSingleNode("PhotoData").InnerText = dataPhotoData;
                photoXml.SelectSingleNode("MESSAGE").SelectSingleNode("Length").InnerText = dataLength;
            }

            return photoXml.InnerXml;
        }


        /// <summary>
        /// Maps a door number string to the cht command code used for devices whose DT is not "2":
        /// "1"→48, "2"→49, "3"→50, "4"→51, "5"→161, "6"→55, "11"→209. Any other string, including
        /// null, hits default and gives 0, which getOpenDoorXml treats as failure.
        /// </summary>
        private int tunnelToOpenDoorCmd(string tunnel)
        {
            switch (tunnel)
            {
                case "1":
                    return 48;
                case "2":
                    return 49;
                case "3":
                    return 50;
                case "4":
                    return 51;
                case "5":
                    return 161;
                case "6":
                    return 55;
                case "11":
                    return 209;
                default:
                    return 0;
            }
        }


        /// <summary>
        /// Gives 33 for the same seven door strings accepted by tunnelToOpenDoorCmd and 0
        /// otherwise. getOpenDoorXml only calls it after that method returned non-zero, so it
        /// yields 33 there.
        /// </summary>
        private int newAccessDevTunnelToOpenDoorCmd(string doorNum)
        {
            switch (doorNum)
            {
                case "1":
                case "2":
                case "3":
                case "4":
                case "5":
                case "6":
                case "11":
                    return 33;
                default:
                    return 0;
            }
        }


        /// <summary>
        /// Tries to open one door and returns an OPENDOOR reply. Result starts as "1" and becomes
        /// "0" only after the command row is inserted. DoorIP is always empty, and DoorNo echoes
        /// the input unchanged.
        /// </summary>
        public string getOpenDoorXml(string REQ, string DoorNo)
        {
            string doorIp = "";
            string result = "1";
            string tunnel = DahuaUtil.getDahuaDoorNo(DoorNo);
            ulong deviceId;

            // Both parts must succeed: a non-blank door number and a device id that parses as
            // hexadecimal. For example, "1A" parses to 26 and the query then uses did='26' in
            // decimal. If either fails, nothing is logged and the reply carries Result "1".
            if (!string.IsNullOrWhiteSpace(tunnel) && ulong.TryParse(DahuaUtil.getDahuaDeviceId(DoorNo), System.Globalization.NumberStyles.HexNumber, null, out deviceId))
            {
                DataTable deviceTable = DataBaseRequestHandleCenter.Instance.localRequestDataTable(
                    string.Format(@"select *  from device   where did='{0}'", deviceId), null);
                if (deviceTable != null && deviceTable.Rows.Count > 0)
                {
                    // The code is chosen before the online check. An offline device, with ONL not
                    // "1", falls through with no log and Result "1".
                    int openCmd = tunnelToOpenDoorCmd(tunnel);
                    if (openCmd != 0)
                    {
                        if (deviceTable.Rows[0]["ONL"] != null && "1".Equals(deviceTable.Rows[0]["ONL"].ToString()))
                        {
                            string cmdSql = string.Empty;
                            // DT "2" devices go through the tunnel mapping and TUNNEL_CMD; every
                            // other DT value, including NULL read as empty, uses the cht table.
                            if (deviceTable.Rows[0]["DT"] != null && "2".Equals(deviceTable.Rows[0]["DT"].ToString()))
                            {
                                // Convert.ToInt32 cannot fail here because tunnel is one of the
                                // seven numeric strings accepted above. Doors 6 and 11 get an
                                // empty mapping SQL from tunnelIdMappingSql.
                                string mappingSql = tunnelIdMappingSql(deviceId.ToString(), Convert.ToInt32(tunnel));
                                DataTable tunnelTable = DataBaseRequestHandleCenter.Instance.localRequestDataTable(mappingSql, null);
                                openCmd = newAccessDevTunnelToOpenDoorCmd(tunnel);
                                // cmdSql is filled only when a mapping row exists, and only the
                                // first row is used. Door 1 maps to indexes 2 and 3, so the
                                // command goes to whichever of them the query returns first.
                                if (tunnelTable != null && tunnelTable.Rows.Count > 0)
                                {
                                    string tunnelId = tunnelTable.Rows[0]["TUNNEL_ID"].ToString();
                                    string tunnelIndex = tunnelTable.Rows[0]["TUNNEL_INDEX"].ToString();
                                    // The TUNNEL_CMD row carries the tunnel id and index from the
                                    // mapping, CMD_TYPE 33, ack 255, the fixed user-name literal,
                                    // the device's di and CMD_ENUM 1, with etm taken from the
                                    // current time by CommonHandler.DateTimeTolong.
                                    cmdSql = string.Format(
                                        "insert into TUNNEL_CMD(TUNNEL_ID,etm,CMD_TYPE,ack,UNM,DI,CMD_ENUM,TUNNEL_INDEX) values({0},{1},{2},{3},'{4}',{5},{6},{7})",
                                        tunnelId, CommonHandler.DateTimeTolong(DateTime.Now), openCmd, 255, "大华平台", deviceTable.Rows[0]["di"], 1, tunnelIndex);
                                }
                            }
                            else
                            {
                                // The cht row stores the device di, ct 2, the mapped code in cp1
                                // and zeros in cp2 to cp6. For door "2" cp1 is 49.
                                cmdSql = string.Format(
                                    "insert into cht(di,ct,cp1,cp2,cp3,cp4,cp5,cp6,etm,unm) values({0},{1},{2},0,0,0,0,0,{3},'{4}')",
                                    deviceTable.Rows[0]["di"], 2, openCmd, CommonHandler.DateTimeTolong(DateTime.Now), "大华平台");
                            }

                            // The event is published only after the insert reports success, so
                            // subscribers receive the SQL of a row already stored. The reply
                            // result flips to "0" only on this path.
                            if (DataBaseRequestHandleCenter.Instance.localRequestOk(cmdSql, null))
                            {
                                EventAggregator.Instance.GetEvent<RequestCmdEvent>().Publish(cmdSql);
                                result = "0";
                            }
                        }
                    }
                    else
                    {
                        // Reached when the door number is not one of the seven mapped strings; the
                        // reply keeps Result "1".
                        Logger.Error(string.Format("解析门编号对应的开门命令失败,门号:{0}", tunnel));
                    }
                }
                else
                {
                    // Reached when no device row has the parsed did.
                    Logger.Error(string.Format("解析对应的设备失败,DoorNo:{0}", DoorNo));
                }
            }

            // The reply is built after the command attempt, so Result reflects this call's
            // outcome.
            if (openDoorXml == null)
            {
                openDoorXml = new XmlDocument();
                XmlNode node = openDoorXml.CreateXmlDeclaration("1.0", "gb2312", null);
                openDoorXml.AppendChild(node);

                XmlElement msgElement = openDoorXml.CreateElement("MESSAGE");
                msgElement.SetAttribute("NAME", "OPENDOOR");
                msgElement.SetAttribute("TYPE", "RSP");
                msgElement.SetAttribute("SEQNO", REQ);
                openDoorXml.AppendChild(msgElement);

                XmlElement doorIpElement = openDoorXml.CreateElement("DoorIP");
                doorIpElement.InnerText = doorIp;
                msgElement.AppendChild(doorIpElement);

                XmlElement doorNoElement = openDoorXml.CreateElement("DoorNo");
                doorNoElement.InnerText = DoorNo;
                msgElement.AppendChild(doorNoElement);

                XmlElement resultElement = openDoorXml.CreateElement("Result");
                resultElement.InnerText = result;
                msgElement.AppendChild(resultElement);
            }
            else
            {
                updateSEQ(openDoorXml, REQ);
                openDoorXml.SelectSingleNode("MESSAGE").SelectSingleNode("DoorIP").InnerText = doorIp;
                openDoorXml.SelectSingleNode("MESSAGE").SelectSingleNode("DoorNo").InnerText = DoorNo;
                openDoorXml.SelectSingleNode("MESSAGE").SelectSingleNode("Result").InnerText = result;
            }

            return openDoorXml.InnerXml;
        }


        /// <summary>
        /// Maps door and command to a tunnel command code. Doors "1" to "4": "12"→33, "13"→36,
        /// "22"→34, "23"→35, anything else 36. Doors "5", "6", "11": "12"→33, anything else 36.
        /// Other doors give 0.
        /// </summary>
        private int newAccessTunnelToRemoteCmd(string tunnel, string cmd)
        {
            switch (tunnel)
            {
                case "1":
                case "2":
                case "3":
                case "4":
                    if (cmd == "12")
                        return 33;
                    if (cmd == "13")
                        return 36;
                    if (cmd == "22")
                        return 34;
                    if (cmd == "23")
                        return 35;
                    return 36;
                case "5":
                case "6":
                case "11":
                    if (cmd == "12")
                        return 33;
                    return 36;
                default:
                    return 0;
            }
        }


        /// <summary>
        /// Used by getRemoteCmdXml for DT "2" devices. An unknown command on a valid door gives 36
        /// rather than 0, so only an unknown door makes the caller log a failure.
        /// </summary>
        private int newAccessTunnelToRemoteCmd2(string tunnel, string cmd)
        {
            switch (tunnel)
            {
                case "1":
                case "2":
                case "3":
                case "4":
                    // Doors "1" to "4" map "30" to "33" to 33, "36" to 36, "12" to 34 and "23" to
                    // 35, with any other command giving 36.
                    if (cmd == "30" || cmd == "31" || cmd == "32" || cmd == "33")
                        return 33;
                    if (cmd == "36")
                        return 36;
                    if (cmd == "12")
                        return 34;
                    if (cmd == "23")
                        return 35;
                    return 36;
                case "5":
                case "6":
                case "11":
                    // For doors "5", "6" and "11" the match is case-insensitive, so "A1" and "a1"
                    // both give 33. cmd must be non-null here, because ToLower is called on it.
                    if (cmd.ToLower().Equals("a1"))
                        return 33;
                    if (cmd == "12")
                        return 34;
                    return 36;
                default:
                    return 0;
            }
        }


        /// <summary>
        /// Builds the query that finds ACCESS_TUNNEL rows for a device DID and a door's tunnel
        /// indexes: door 1→2,3; 2→4,5; 3→6; 4→7; 5→8,9. For door 2 and DID "26" it gives ... where
        /// d.DID = '26' and r.TUNNEL_INDEX in(4,5). Any other door returns an empty string.
        /// </summary>
        private string tunnelIdMappingSql(string divDid, int doorNum)
        {
            string sql = string.Empty;
            string sqlFormat = "SELECT r.TUNNEL_ID, r.TUNNEL_INDEX FROM ACCESS_TUNNEL r inner join DEVICE d on r.DI = d.DI where d.DID = '{0}' and r.TUNNEL_INDEX in({1})";
            switch (doorNum)
            {
                case 1:
                    sql = string.Format(sqlFormat, divDid, "2,3");
                    break;
                case 2:
                    sql = string.Format(sqlFormat, divDid, "4,5");
                    break;
                case 3:
                    sql = string.Format(sqlFormat, divDid, "6");
                    break;
                case 4:
                    sql = string.Format(sqlFormat, divDid, "7");
                    break;
                case 5:
                    sql = string.Format(sqlFormat, divDid, "8,9");
                    break;
            }
            return sql;
        }


        /// <summary>
        /// Wraps SQL text and optional extra parameters in a &lt;Command&gt; block with a new
        /// RequestID. Each dictionary entry becomes an element named by its key, in the
        /// dictionary's enumeration order.
        /// </summary>
        private string fillCommandData(string cmdText, string requestType, Dictionary<string, string> parms = null)
        {
            StringBuilder builder = new StringBuilder();
            // Incrementing vi and writing it happen under the static lock, so concurrent callers
            // each get a distinct RequestID. The first call after start gives 1.
            lock (lockQueue)
            {
                vi++;
                builder.AppendLine("<Command>");
                builder.AppendLine(string.Format("<RequestType>{0}</RequestType>", requestType));
                builder.AppendLine(string.Format("<RequestID>{0}</RequestID>", vi));
                builder.AppendLine(string.Format("<Sql>{0}</Sql>", cmdText));
                if (parms != null)
                {
                    foreach (KeyValuePair<string, string> parm in parms)
                    {
                        builder.AppendLine(string.Format("<{0}>{1}</{0}>", parm.Key, parm.Value));
                    }
                }
                builder.AppendLine("</Command>");
            }
            return builder.ToString();
        }


        /// <summary>
        /// Maps commands for devices whose DT is not "2". All seven door strings share one table:
        /// "12"→52, "30"→48, "31"→49, "32"→50, "33"→51, "13"→54, and anything else 53. Any other
        /// door gives 0.
        /// </summary>
        private int tunnelToRemoteCmd(string tunnel, string cmd)
        {
            switch (tunnel)
            {
                case "1":
                case "2":
                case "3":
                case "4":
                case "5":
                case "6":
                case "11":
                    if (cmd == "12")
                        return 52;
                    if (cmd == "30")
                        return 48;
                    if (cmd == "31")
                        return 49;
                    if (cmd == "32")
                        return 50;
                    if (cmd == "33")
                        return 51;
                    if (cmd == "13")
                        return 54;
                    return 53;
                default:
                    return 0;
            }
        }


        /// <summary>
        /// Sends a door command and returns a DOORCMD reply with the same DoorIP, DoorNo and Result
        /// layout as OPENDOOR. Result stays "1" unless a command row is inserted.
        /// </summary>
        public string getRemoteCmdXml(string REQ, string DoorNo, string cmdNo)
        {
            string doorIp = "";
            string tunnel = DahuaUtil.getDahuaDoorNo(DoorNo);
            string result = "1";
            ulong deviceId;

            if (!string.IsNullOrWhiteSpace(tunnel) && ulong.TryParse(DahuaUtil.getDahuaDeviceId(DoorNo), System.Globalization.NumberStyles.HexNumber, null, out deviceId))
            {
                DataTable deviceTable = DataBaseRequestHandleCenter.Instance.localRequestDataTable(
                    string.Format(@"select * from device   where did='{0}'", deviceId), null);
                if (deviceTable != null && deviceTable.Rows.Count > 0)
                {
                    // DT is read without a null check. A NULL DT reads as empty and takes the cht
                    // path below.
                    if ("2".Equals(deviceTable.Rows[0]["DT"].ToString()))
                    {
                        int remoteCmd = newAccessTunnelToRemoteCmd2(tunnel, cmdNo);
                        string mappingSql = tunnelIdMappingSql(deviceId.ToString(), Convert.ToInt32(tunnel));
                        // Both a known door and a mapping query are required. Doors "6" and "11"
                        // have no mapping query, so on DT "2" devices they are logged as failures
                        // even though the command code is non-zero.
                        if (remoteCmd != 0 && !string.IsNullOrWhiteSpace(mappingSql))
                        {
                            DataTable tunnelTable = DataBaseRequestHandleCenter.Instance.localRequestDataTable(mappingSql, null);
                            // A missing mapping row and an offline device are checked together and
                            // both end silently with Result "1".
                            if (tunnelTable != null && tunnelTable.Rows.Count > 0 && deviceTable.Rows[0]["ONL"] != null && "1".Equals(deviceTable.Rows[0]["ONL"].ToString()))
                            {
                                string tunnelId = tunnelTable.Rows[0]["TUNNEL_ID"].ToString();
                                // Unlike the open-door insert, this TUNNEL_CMD row sets no
                                // CMD_ENUM or TUNNEL_INDEX, and its UNM is empty.
                                string cmdSql = string.Format(
                                    "insert into TUNNEL_CMD(TUNNEL_ID,etm,CMD_TYPE,ack,UNM,DI) values({0},{1},{2},{3},'{4}',{5})",
                                    tunnelId, CommonHandler.DateTimeTolong(DateTime.Now), remoteCmd, 255, "", deviceTable.Rows[0]["di"]);
                                if (DataBaseRequestHandleCenter.Instance.localRequestOk(cmdSql, null))
                                {
                                    EventAggregator.Instance.GetEvent<RequestCmdEvent>().Publish(cmdSql);
                                    result = "0";
                                }
                            }
                        }
                        else
                        {
                            Logger.Error(string.Format("解析新门禁门编号对应的开门命令失败,门号:{0}，命令：{1}", tunnel, cmdNo));
                        }
                    }
                    else
                    {
                        int remoteCmd = tunnelToRemoteCmd(tunnel, cmdNo);
                        if (remoteCmd != 0)
                        {
                            if (deviceTable.Rows[0]["ONL"] != null && "1".Equals(deviceTable.Rows[0]["ONL"].ToString()))
                            {
                                // Same cht layout as the open-door path: ct 2, with the mapped
                                // code in cp1. Door "1" with command "30" stores 48.
                                string cmdSql = string.Format(
                                    "insert into cht(di,ct,cp1,cp2,cp3,cp4,cp5,cp6,etm,unm) values({0},{1},{2},0,0,0,0,0,{3},'{4}')",
                                    deviceTable.Rows[0]["di"], 2, remoteCmd, CommonHandler.DateTimeTolong(DateTime.Now), "大华平台");
                                // The SQL is published only after the insert succeeds, and only
                                // then does the reply report "0".
                                if (DataBaseRequestHandleCenter.Instance.localRequestOk(cmdSql, null))
                                {
                                    EventAggregator.Instance.GetEvent<RequestCmdEvent>().Publish(cmdSql);
                                    result = "0";
                                }
                            }
                        }
                        else
                        {
                            Logger.Error(string.Format("解析门编号对应的开门命令失败,门号:{0}", tunnel));
                        }
                    }
                }
                else
                {
                    Logger.Error(string.Format("解析对应的设备失败,DoorNo:{0}", DoorNo));
                }
            }

            // The reply is built after the command attempt, so each call reports its own outcome.
            if (remoteXml == null)
            {
                remoteXml = new XmlDocument();
                XmlNode node = remoteXml.CreateXmlDeclaration("1.0", "gb2312", null);
                remoteXml.AppendChild(node);

                XmlElement msgElement = remoteXml.CreateElement("MESSAGE");
                msgElement.SetAttribute("NAME", "DOORCMD");
                msgElement.SetAttribute("TYPE", "RSP");
                msgElement.SetAttribute("SEQNO", REQ);
                remoteXml.AppendChild(msgElement);

                XmlElement doorIpElement = remoteXml.CreateElement("DoorIP");
                doorIpElement.InnerText = doorIp;
                msgElement.AppendChild(doorIpElement);

                XmlElement doorNoElement = remoteXml.CreateElement("DoorNo");
                doorNoElement.InnerText = DoorNo;
                msgElement.AppendChild(doorNoElement);

                XmlElement resultElement = remoteXml.CreateElement("Result");
                resultElement.InnerText = result;
                msgElement.AppendChild(resultElement);
            }
            else
            {
                updateSEQ(remoteXml, REQ);
                remoteXml.SelectSingleNode("MESSAGE").SelectSingleNode("DoorIP").InnerText = doorIp;
                remoteXml.SelectSingleNode("MESSAGE").SelectSingleNode("DoorNo").InnerText = DoorNo;
                remoteXml.SelectSingleNode("MESSAGE").SelectSingleNode("Result").InnerText = result;
            }

            return remoteXml.InnerXml;
        }


        /// <summary>
        /// Copies a door status object into a DOORSTATE reply. The value types of LinkState,
        /// AlarmState, DoorState and Menace decide their text through ToString. status must be
        /// non-null, because its members are read on both branches.
        /// </summary>
        public string getStatusXml(string REQ, DaHuaStatus status)
        {
            if (statusXml == null)
            {
                statusXml = new XmlDocument();
                XmlNode node = statusXml.CreateXmlDeclaration("1.0", "gb2312", null);
                statusXml.AppendChild(node);

                XmlElement msgElement = statusXml.CreateElement("MESSAGE");
                msgElement.SetAttribute("NAME", "DOORSTATE");
                msgElement.SetAttribute("TYPE", "RSP");
                msgElement.SetAttribute("SEQNO", REQ);
                statusXml.AppendChild(msgElement);

                XmlElement doorIpElement = statusXml.CreateElement("DoorIP");
                doorIpElement.InnerText = status.DoorIP;
                msgElement.AppendChild(doorIpElement);

                XmlElement doorNoElement = statusXml.CreateElement("DoorNo");
                doorNoElement.InnerText = status.DoorNo;
                msgElement.AppendChild(doorNoElement);

                XmlElement linkStateElement = statusXml.CreateElement("LinkState");
                linkStateElement.InnerText = status.LinkState.ToString();
                msgElement.AppendChild(linkStateElement);

                XmlElement alarmStateElement = statusXml.CreateElement("AlarmState");
                alarmStateElement.InnerText = status.AlarmState.ToString();
                msgElement.AppendChild(alarmStateElement);

                XmlElement doorStateElement = statusXml.CreateElement("DoorState");
                doorStateElement.InnerText = status.DoorState.ToString();
                msgElement.AppendChild(doorStateElement);

                XmlElement menaceElement = statusXml.CreateElement("Menace");
                menaceElement.InnerText = status.Menace.ToString();
                msgElement.AppendChild(menaceElement);
            }
            else
            {
                // Each call overwrites all six texts in the shared document, so no value from an
                // earlier status carries over.
                updateSEQ(statusXml, REQ);
                statusXml.SelectSingleNode("MESSAGE").SelectSingleNode("DoorIP").InnerText = status.DoorIP;
                statusXml.SelectSingleNode("MESSAGE").SelectSingleNode("DoorNo").InnerText = status.DoorNo;
                statusXml.SelectSingleNode("MESSAGE").SelectSingleNode("LinkState").InnerText = status.LinkState.ToString();
                statusXml.SelectSingleNode("MESSAGE").SelectSingleNode("AlarmState").InnerText = status.AlarmState.ToString();
                statusXml.SelectSingleNode("MESSAGE").SelectSingleNode("DoorState").InnerText = status.DoorState.ToString();
                statusXml.SelectSingleNode("MESSAGE").SelectSingleNode("Menace").InnerText = status.Menace.ToString();
            }

            return statusXml.InnerXml;
        }


        /// <summary>
        /// Copies a door event into a DOOREVENT reply with door, event and employee fields. dEvent
        /// and the members that have ToString called on them must be non-null.
        /// </summary>
        public string getEventXml(string REQ, DahuaEvent dEvent)
        {
            if (eventXml == null)
            {
                eventXml = new XmlDocument();
                XmlNode node = eventXml.CreateXmlDeclaration("1.0", "gb2312", null);
                eventXml.AppendChild(node);

                XmlElement msgElement = eventXml.CreateElement("MESSAGE");
                msgElement.SetAttribute("NAME", "DOOREVENT");
                msgElement.SetAttribute("TYPE", "RSP");
                msgElement.SetAttribute("SEQNO", REQ);
                eventXml.AppendChild(msgElement);

                XmlElement doorIpElement = eventXml.CreateElement("DoorIP");
                doorIpElement.InnerText = dEvent.DoorIP;
                msgElement.AppendChild(doorIpElement);

                XmlElement doorNoElement = eventXml.CreateElement("DoorNo");
                doorNoElement.InnerText = dEvent.DoorNo;
                msgElement.AppendChild(doorNoElement);

                XmlElement eventIdElement = eventXml.CreateElement("EventID");
                eventIdElement.InnerText = dEvent.EventID.ToString();
                msgElement.AppendChild(eventIdElement);

                XmlElement eventTimeElement = eventXml.CreateElement("EventTime");
                eventTimeElement.InnerText = dEvent.EventTime.ToString();
                msgElement.AppendChild(eventTimeElement);

                XmlElement eventNameElement = eventXml.CreateElement("EventName");
                eventNameElement.InnerText = dEvent.EventName.ToString();
                msgElement.AppendChild(eventNameElement);

                XmlElement cardNoElement = eventXml.CreateElement("CardNo");
                // A card number equal to the string "-1" is written as empty; any other value is
                // written as its text.
                cardNoElement.InnerText = "-1".Equals(dEvent.CardNo) ? "" : dEvent.CardNo.ToString();
                msgElement.AppendChild(cardNoElement);

                XmlElement empNoElement = eventXml.CreateElement("EmpNo");
                empNoElement.InnerText = dEvent.EmpNo.ToString();
                msgElement.AppendChild(empNoElement);

                XmlElement empNameElement = eventXml.CreateElement("EmpName");
                empNameElement.InnerText = dEvent.EmpName.ToString();
                msgElement.AppendChild(empNameElement);

                XmlElement deptNameElement = eventXml.CreateElement("DeptName");
                deptNameElement.InnerText = dEvent.DeptName.ToString();
                msgElement.AppendChild(deptNameElement);
            }
            else
            {
                updateSEQ(eventXml, REQ);
                eventXml.SelectSingleNode("MESSAGE").SelectSingleNode("DoorIP").InnerText = dEvent.DoorIP;
                eventXml.SelectSingleNode("MESSAGE").SelectSingleNode("DoorNo").InnerText = dEvent.DoorNo;
                eventXml.SelectSingleNode("MESSAGE").SelectSingleNode("EventID").InnerText = dEvent.EventID.ToString();
                eventXml.SelectSingleNode("MESSAGE").SelectSingleNode("EventTime").InnerText = dEvent.EventTime.ToString();
                eventXml.SelectSingleNode("MESSAGE").SelectSingleNode("EventName").InnerText = dEvent.EventName.ToString();
                // Repeats the "-1" rule of the build branch so cached and first-built replies
                // treat card numbers alike.
                if ("-1".Equals(dEvent.CardNo))
                {
                    eventXml.SelectSingleNode("MESSAGE").SelectSingleNode("CardNo").InnerText = "";
                }
                else
                {
                    eventXml.SelectSingleNode("MESSAGE").SelectSingleNode("CardNo").InnerText = dEvent.CardNo.ToString();
                }
                eventXml.SelectSingleNode("MESSAGE").SelectSingleNode("EmpNo").InnerText = dEvent.EmpNo.ToString();
                eventXml.SelectSingleNode("MESSAGE").SelectSingleNode("EmpName").InnerText = dEvent.EmpName.ToString();
                eventXml.SelectSingleNode("MESSAGE").SelectSingleNode("DeptName").InnerText = dEvent.DeptName.ToString();
            }

            return eventXml.InnerXml;
        }


        /// <summary>
        /// Static lock object guarding the RequestID counter in fillCommandData.
        /// </summary>
        private static object lockQueue = new object();
        /// <summary>
        /// Shared RequestID counter. It is incremented before use, so ids start at 1 and rise by
        /// one per command built.
        /// </summary>
        static long vi = 0;
    }
}
