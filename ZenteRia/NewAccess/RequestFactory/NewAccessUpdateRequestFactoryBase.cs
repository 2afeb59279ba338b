/*
 * Turns a change to one access table into device sync packages. Subclasses name the request type
 * and the table. handleFactory looks up the tunnels waiting on that request type and queues one
 * send package per tunnel into the inherited requestList. getParms and getTunnelId read column
 * values out of the SQL text. Personal privilege edits are logged and produce no packages.
 */
using SysaniaCommon.Text;
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.Service;
using System;
using MidaNo.Message;

namespace ZenteRia.NewAccess.RequestFactory
{
    public abstract class NewAccessUpdateRequestFactoryBase : NewAccesstRequestFactoryBase
    {
        public NewAccessUpdateRequestFactoryBase(InputSqlNoInqueryMessage message) : base(message)
        {
        }

        public abstract DeviceRequestType reqyestType { get; }

        public override void handleFactory()
        {
           // For USER_PRI nothing is added here, so this factory contributes no packages for that
           // type.
           if(reqyestType !=DeviceRequestType.USER_PRI)
            {
                // Each TunnelRequest row gets one package for its tunnel. COMBO and TIME_GROUPE
                // packages carry the message's getEmt value, holiday and schedule packages only
                // the tunnel id, and unlisted types add nothing.
                var acctunnelRequest = AccessTunnelRequestService.Instance.listByRequestType(reqyestType);
                foreach (TunnelRequest item in acctunnelRequest)
                {
                    switch (reqyestType)
                    {
                        case DeviceRequestType.USER_PRI:
                            this.requestList.Add(new SendPriPackage(item.tunnelId, messgae.getEmt()));
                            break;
                        case DeviceRequestType.COMBO:
                            this.requestList.Add(new SendComboPackage(item.tunnelId, messgae.getEmt()));
                            break;

                        case DeviceRequestType.TIME_GROUPE:
                            this.requestList.Add(new SendTunnelTime(item.tunnelId, messgae.getEmt()));
                            break;

                        case DeviceRequestType.HOLLIDAY:
                            this.requestList.Add(new SendHolidayPackage(item.tunnelId));
                            break;

                        case DeviceRequestType.SCHEDULE:
                            this.requestList.Add(new SendSchedulePackage(item.tunnelId));
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                SysaniaCommon.Logger.Debug("人员编辑个人权限 服务已忽略自动同步到设备");
            }
        }

        /// <summary>
        /// Reads tunnel_id from the statement's condition, not from inserted values.
        /// </summary>
        public string getConditionsTunnelId()
        {
            return getConditionValue("tunnel_id");
        }

        /// <summary>
        /// INSERT reads tunnel_id from the inserted values (getParms), other statements from the WHERE condition;
        /// an empty value gives 0 and a non-numeric one makes int.Parse throw.
        /// </summary>
        public int getTunnelId(SqlType sqlType)
        {
            string tunnelId = "";
            if (sqlType== SqlType.Insert)
            {
                tunnelId = getParmsValue("tunnel_id");
            }
            else
            {
                tunnelId = getConditionsTunnelId();
            }


            if (!string.IsNullOrWhiteSpace(tunnelId))
            {
                return int.Parse(tunnelId);
            }

            return 0;
        }


        protected abstract string tableName { get; }
        protected override void getParms()
        {
            // Without a table name nothing is parsed and Parms is left as it is.
            if (string.IsNullOrWhiteSpace(tableName))
            {
                return;
            }

            // Column names come from the bracketed text found after the table name and values from
            // the text after values. Both are split on commas and paired by position, so (A, B)
            // with (1,'x') stores A=1 and B=x after trimming spaces and single quotes. Any
            // mismatch in counts is rejected.
            var names = cmd.getTextInBracketsAfterCondtion(tableName);
            var values = cmd.getTextInBracketsAfterCondtion("values").Split(',');
            // An insert that names no columns is rejected, since its values could not be matched
            // to columns.
            if (string.IsNullOrWhiteSpace(names))
            {
                throw new SysaniaCommon.SysaniaExceptionNotExit($"不支持不带参数的插入");
            }

            var keys = names.Split(',');

            if (keys.Length == values.Length)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    Parms.Add(keys[i].Trim(), values[i].Trim().Trim('\''));
                }
            }

            else
            {

                throw new SysaniaCommon.SysaniaExceptionNotExit($"{tableName}表的插入项数据不符");
            }
        }
    }
}
