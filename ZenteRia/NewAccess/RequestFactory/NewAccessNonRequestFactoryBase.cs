/*
 * Turns a non-SQL input message into device send packages. The constructor starts an empty
 * requestList, handleFactory appends at most one package chosen by packageType, and haveRequest
 * reports whether anything was queued. Every package is built from the same message and its
 * getEmt() result. handleFactory appends without clearing, so each extra call queues another
 * package. ToString reports only the factory name.
 */
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package.Send;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZenteRia.NewAccess.RequestFactory
{
    /// <summary>
    /// Base for device requests that are not driven by a SQL statement; handleFactory picks the
    /// package from packageType.
    /// </summary>
    public abstract class NewAccessNonRequestFactoryBase:ClientNonSqlRequestFactoryBase
    {
        public NewAccessNonRequestFactoryBase(InputNonSqlMessage message) : base(message)
        {
            // The list is created here, not in handleFactory, so haveRequest can read Count before
            // any package is chosen.
            requestList = new List<SendTunnelPackage>();
        }

        /// <summary>
        /// The setter is private, but callers holding the list can still add or remove packages
        /// through it.
        /// </summary>
        public List<SendTunnelPackage> requestList { get; private set; }
        public override void handleFactory()
        {
            switch (packageType)
            {
                //指纹的命令会特殊点，因为它的文件太大(数据解析时也有点特殊，因为它可以下发到人员因此在加载解析工厂时用编辑的人员解析，和普通命令没有人员和人员的关系不一样。)
                case PackageType.INPUT_PACKAGE:
                    {
                        // Only this exact pair of ICCard and fingerCRC values selects fingerprint
                        // input; any other or missing value falls back to fetching the
                        // fingerprint.
                        if (message.Parms.ContainsKey("ICCard")
                             && message.Parms.ContainsKey("fingerCRC")
                             && message.Parms["ICCard"] != null
                             && "2863311530".Equals(message.Parms["ICCard"].ToString())
                             && message.Parms["fingerCRC"] != null
                             && "1431655765".Equals(message.Parms["fingerCRC"].ToString()))
                        {
                            // Fingerprint input and fetching share INPUT_PACKAGE, so the parameter
                            // check above is what tells them apart.
                            requestList.Add(new SendRequestInputFinger(message, message.getEmt()));
                        }
                        else
                        {
                            requestList.Add(new SendRequestGetFinger(message, message.getEmt()));
                        }

                    }
                    break;
                case PackageType.ISSUED_FINGERPRINT_PACKAGE:
                    {
                        requestList.Add(new SendIssuedByTheFingerprintPackage(message, message.getEmt()));
                    }
                    break;
                case PackageType.UNLOCKING_PACKAGE:
                    {
                        requestList.Add(new SendTheRemoteUnlockPackage(message, message.getEmt()));
                    }
                    break;
                // Unknown package types add nothing, so haveRequest stays false.
                default:
                    break;
            }
        }
        public override bool haveRequest
        {
            get
            {
                // A count of zero or less means nothing was queued. For example, after an
                // UNLOCKING_PACKAGE run Count is 1 and this returns true.
                if (requestList.Count <= 0)
                {
                    return false;
                }
                return true;
            }
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // AppendLine adds a line terminator, so the result always ends with a newline.
            sb.AppendLine("工厂名称：" + FactoryName);
            return sb.ToString();
        }
    }
}
