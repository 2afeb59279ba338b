/*
 * Routes incoming work to request factories by testing an object against three shapes in turn. For
 * SQL text, the leading keyword and table name are parsed out: the table picks a per-table handle
 * and the keyword picks the factory that handle builds. Non-SQL commands are routed by package
 * type to their own handles instead. In both paths the chosen factory's handleFactory runs before
 * it is returned, or null comes back at any step where no route exists. All methods are static, no
 * state is kept between calls, and new handles are built each time.
 */
using SysaniaCommon.Text;
using MidaNo.RequestFactory.Client;
using MidaNo.RequestFactory.PackageRequestFactory;
using MidaNo.Message;
using System;
using System.Linq;
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using MidaNo.RequestFactory.ClientRequestFactory.NewAccess.AccessTunnelOP;
using MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler;
using MidaNo.RequestFactory.ClientRequestFactory.NewAccess.NewTimeGroup;
using MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelCmd;
using MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelCombo;
using MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelCopyFinger;
using MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelHoliday;
using MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelPassword;
using MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelPri;
using MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelSchedule;
using MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelTime;

namespace MidaNo.RequestFactory
{
    using PackageType = ZenteRia.NewAccess.Constant.PackageType;

    /// <summary>
    /// Entry point that turns either a client SQL message or a ready-made package factory into a
    /// request factory whose handleFactory has already run.
    /// </summary>
    public class RequestFactoryManagement
    {
        /// <summary>
        /// Returns null when obj is neither an InputSqlNoInqueryMessage, an InputNonSqlMessage nor
        /// a PackageRequestFactoryBase, so callers must check for null.
        /// </summary>
        public static RequestFactoryBase GetRequestFactory(Object obj)
        {
            // Each check casts with as, which yields null rather than throwing on a mismatch. The
            // first type that matches wins, and a null obj fails all three checks and ends in the
            // final return null.
            InputSqlNoInqueryMessage inputMessage = obj as InputSqlNoInqueryMessage;
            if (inputMessage != null)
            {
                // SQL messages take the table-and-keyword route; the factory comes back with
                // handleFactory already run, or null.
                return getRequestFactoryFromClinet(inputMessage);
            }
            InputNonSqlMessage nonSqlMessage = obj as InputNonSqlMessage;
            if (nonSqlMessage != null)
            {
                // Non-SQL commands are routed by package type instead of by parsing text.
                return getRequestFactoryFromNonSql(nonSqlMessage);
            }
            // A package factory is not routed at all: the object passed in is itself the factory
            // that is run and returned.
            PackageRequestFactoryBase other = obj as PackageRequestFactoryBase;
            if (other != null)
            {
                // Package factories arrive already built; only their handleFactory step is run
                // here before they are returned.
                other.handleFactory();
                // The same instance is returned, so the caller sees any state handleFactory set on
                // it, such as an output message.
                return other;
            }
            return null;
        }
        /// <summary>
        /// Picks the SqlType from the leading keyword and returns a pattern that extracts the table
        /// name after it. Any other statement leaves type as None and returns an empty pattern.
        /// </summary>
        private static string getTegName(string SqlText, ref SqlType type)
        {
            // An empty pattern tells the caller that no supported keyword led the text. In that
            // case type is left at whatever value was passed in, which the caller sets to None.
            string regText = string.Empty;
            // The keyword checks ignore case, so 'Delete', 'DELETE' and 'delete' all select the
            // delete branch.
            if (SqlText.StartsWith("delete", StringComparison.OrdinalIgnoreCase))
            {
                // Lookbehind on "delete ... from", so a DELETE without FROM yields no table name.
                regText = @"(?<=(delete[\s]+(from)[\s]+))[\S]+";
                // Example: for 'delete from cameras where id=1' the pattern matches 'cameras', the
                // first run of non-space characters after 'from'.
                type = SqlType.Delete;
            }
            else if (SqlText.StartsWith("insert", StringComparison.OrdinalIgnoreCase))
            {
                // Only word characters are taken here, while the delete and update patterns take
                // any non-space run.
                regText = @"(?<=(insert[\s]+(into)[\s]+))[\w]+";
                // Example: for 'insert into ngroup(id) values(1)' the match stops at '(' and gives
                // 'ngroup', where a non-space run would have given 'ngroup(id)'.
                type = SqlType.Insert;
            }
            else if (SqlText.StartsWith("update", StringComparison.OrdinalIgnoreCase))
            {
                // UPDATE names its table right after the keyword, so the lookbehind needs no FROM
                // or INTO; 'update ncards set x=1' gives 'ncards'.
                type = SqlType.Update;
                regText = @"(?<=(update[\s]+))[\S]+";
            }
            return regText;
        }
        /// <summary>
        /// The table name selects a handle class and the SqlType selects the factory within it.
        /// Unknown tables and statement kinds give null.
        /// </summary>
        private static RequestFactoryBase getRequestFactoryFromClinet(InputSqlNoInqueryMessage message)
        {
            // regText and type are both filled by getTegName; type starts as None and changes only
            // when a keyword matches.
            string regText = string.Empty;
            SqlType type = SqlType.None;
            // Trimmed so leading whitespace does not defeat the StartsWith checks in getTegName.
            string SqlText = message.SourceData.Trim();
            regText = getTegName(SqlText, ref type);
            // handle stays null in three cases: no keyword, no table name matched, or a table name
            // missing from the switch. Each of these ends in the final return null.
            RequestFactoryHandleBase handle = null;
            if (!string.IsNullOrWhiteSpace(regText))
            {
                // The tag is the raw matched token, so only a bare table name can hit a case
                // label. A delete or update written with '[device]' or 'dbo.device' yields that
                // whole token and gets no handle.
                string tag = RegexPlus.getValueByRegText(SqlText, regText);
                if (!string.IsNullOrWhiteSpace(tag))
                {
                    // Matching is case-insensitive because the tag is lowered, so every case label
                    // must be lower case.
                    switch (tag.ToLower())
                    {
                        // Each label creates a new handle holding the parsed type; the handle, not
                        // this switch, decides which statement kinds it supports.
                        case "device":
                            handle = new DeviceRequestFactoryHandle(type);
                            break;
                        case "bm":
                            handle = new BMRequestFactoryHandle(type);
                            break;
                        case "cht":
                            handle = new ChtRequestFactoryHandle(type);
                            break;
                        case "confirmevent":
                            handle = new ConfirmEventRequestFactoryHandle(type);
                            break;
                        case "access_dev":
                            handle = new Access_DevRequestFactoryHandle(type);
                            break;
                        case "timegroup":
                            handle = new TimeGroupRequestFactoryHandle(type);
                            break;
                        case "accesspri":
                            handle = new AccessPriRequestFactoryHandle(type);
                            break;
                        case "access_group":
                            handle = new Access_GroupRequestFactoryHandle(type);
                            break;
                        case "prigroup":
                            handle = new PriGroupRequestFactoryHandle(type);
                            break;
                        case "groups":
                            handle = new GroupsRequestFactoryHandle(type);
                            break;
                        case "ids":
                            handle = new IDSRequestFactoryHandle(type);
                            break;
                        case "employee":
                            handle = new EmployeeRequestFactoryHandle(type);
                            break;
                        case "fingerdata":
                            handle = new FingerDataRequestFactoryHandle(type);
                            break;
                        case "access_request":
                            handle = new Access_RequestRequestFactoryHandle(type);
                            break;
                        case "accesstunnel_request":
                            handle = new AccessTunnel_RequestRequestFactoryHandle(type);
                            break;
                        case "access_pwd":
                            handle = new Access_PasswordRequestFactoryHandle(type);
                            break;
                        case "fingerrequest":
                            handle = new FingerRequestRequestFactoryHandle(type);
                            break;
                        case "cabin_request":
                            handle = new Cabin_RequestRequestFactoryHandle(type);
                            break;
                        case "ncards":
                            handle = new NCardsRequestFactoryHandle(type);
                            break;
                        case "ngroup":
                            handle = new NGroupRequestFactoryHandle(type);
                            break;
                        case "access_special":
                            handle = new Access_SepcialRequestFactoryHandle(type);
                            break;
                        case "jlmtimegroup":
                            handle = new JLMTimeGroupRequestFactoryHandle(type);
                            break;
                        case "cameras":
                            handle = new CameraRequestFactoryHandle(type);
                            break;
                        case "tunnel_pri":
                            handle = new TunnelPriRequestFactoryHandle(type);
                            break;
                        case "tunnel_time":
                            handle = new TunnelTimeRequestFactoryHandle(type);
                            break;
                        case "tunnel_combo":
                            handle = new TunnelComboRequestFactoryHandle(type);
                            break;
                        case "tunnel_schedule":
                            handle = new TunnelScheduleRequestFactoryHandle(type);
                            break;
                        // Both holiday tables share one handle, and it is the only one here that
                        // is also given the lowered tag, so it receives which of the two tables
                        // was named.
                        case "tunnel_holiday":
                        case "tunnel_holiday_ids":
                            handle = new TunnelHolidayRequestFactoryHandle(tag.ToLower(), type);
                            break;
                        case "tunnel_password":
                            handle = new TunnelPasswordRequestFactoryHandle(type);
                            break;
                        case "tunnel_cmd":
                            handle = new TunnelCmdRequestFactoryHandle(type);
                            break;
                        case "tunnel_copy_finger":
                            handle = new TunnelCopyFingerRequestFactoryHandle(type);
                            break;
                        case "n_timegroup":
                            handle = new NewTimeGroupRequestFactoryHandle(type);
                            break;
                        case "access_tunnel":
                            handle = new AccessTunnelFactoryHandle(type);
                            break;
                    }
                }
            }
            if (handle != null)
            {
                // A handle may still return null for a statement kind it does not support, for
                // example a handle that serves only updates.
                RequestFactoryBase factory = handle.getRequestFactory(message);
                if (factory != null)
                {
                    // handleFactory is not wrapped in a try block, so anything it throws passes
                    // out through GetRequestFactory to its caller.
                    factory.handleFactory();
                }
                // A null from the handle is passed straight through, matching the null returned
                // for an unknown table.
                return factory;
            }
            // Reached when no handle was chosen; the message is not passed on anywhere.
            return null;
        }
        /// <summary>
        /// The command's package type selects the handle; a handle may still give null (for
        /// example an emergency close outside linked mode).
        /// </summary>
        private static RequestFactoryBase getRequestFactoryFromNonSql(InputNonSqlMessage message)
        {
            // The package type read from the message is the only routing key on this path; no SQL
            // text is parsed.
            PackageType type = message.getPackageType();
            // Stays null for any package type not listed below, which then ends in the final
            // return null.
            NonSqlRequestFactoryHandleBase handle = null;
            switch (type)
            {
                // The first seven cases each map one package type to its own handle class.
                case PackageType.UNLOCKING_PACKAGE:
                    handle = new TheRemoteUnlockFactoryHandle(type);
                    break;
                case PackageType.EMERGENCY_OPEN_PACKAGE:
                    handle = new TheRemoteEmergencyOpenFactoryHandle(type);
                    break;
                case PackageType.EMERGENCY_CLOSE_PACKAGE:
                    handle = new TheRemoteEmergencyCloseFactoryHandle(type);
                    break;
                case PackageType.EMERGENCY_RESET_PACKAGE:
                    handle = new TheRemoteEmergencyResetFactoryHandle(type);
                    break;
                case PackageType.INPUT_PACKAGE:
                    handle = new RequstToUploadFingerFactoryHandle(type);
                    break;
                case PackageType.ISSUED_FINGERPRINT_PACKAGE:
                    handle = new IssuedByTheFingerprintFactoryHandle(type);
                    break;
                case PackageType.MANUAL_PRI_SYNC_PACKAGE:
                    handle = new ManualSendPriSyncFactoryHandler(type);
                    break;
                // These four package types fall through to one compound-command handle, which
                // receives whichever of the four matched as its type.
                case PackageType.GetIOEventOpen:
                case PackageType.GetEventOpen:
                case PackageType.Private:
                case PackageType.Group:
                    handle = new NewAccessDevCompoundCmdFactoryHandler(type);
                    break;
                // Only this package type reaches the public no-SQL command handle.
                case PackageType.SendVerifyAccessPrivilegePackage:
                    handle = new PublicClientNoSqlCmdFactoryHandler(type);
                    break;
            }
            if (handle != null)
            {
                // This is the same step as the SQL path: the handle may return null, and only a
                // non-null factory has handleFactory run before it is returned.
                RequestFactoryBase factory = handle.getRequestFactory(message);
                if (factory != null)
                {
                    factory.handleFactory();
                }
                return factory;
            }
            return null;
        }
    }
}
