/*
 * Holds settings two ways. SysaniaServerInfo reads and writes the ConfigurationMaster store on
 * every access. The Config singleton loads ports from an INI file in init and writes each change
 * back to that file, so init must run before its setters, which use the file name it records.
 */
using System;
using SysaniaCommon;

namespace MidaNo
{
    public class SysaniaServerInfo
    {
        /// <summary>
        /// Parsed on each read; int.Parse throws if the key is missing or not a number.
        /// </summary>
        public static int MaxOperation
        {
            get
            {
                return int.Parse(SysaniaCommon.Configuration.ConfigurationMaster.Get("MaxOperation"));
            }
            set
            {

                SysaniaCommon.Configuration.ConfigurationMaster.Set("MaxOperation", value.ToString());
            }
        }

        public static int XinChenDeviceClientPort
        {
            get
            {
                return int.Parse(SysaniaCommon.Configuration.ConfigurationMaster.Get("XinChenDeviceClientPort"));
            }
            set
            {

                SysaniaCommon.Configuration.ConfigurationMaster.Set("XinChenDeviceClientPort", value.ToString());
            }
        }

        /// <summary>
        /// 2 to the 39th, 549755813888; the double from Math.Pow holds this power of two exactly
        /// before conversion.
        /// </summary>
        public static long FingerID = Convert.ToInt64(Math.Pow(2, 39));
    }

    public class Config
    {
        //配置文件绝对路径
        private string fileName;
        public static readonly Config Instance = new Config();

        private int _port1;
        private int _tcpClientPort;
        private int _udpDevicePort;
        private int _port2;
        private int _ykPort;

        //初始化参数,加载配置文件
        public void init(string fileName)
        {
            // Defaults apply when a key is absent: 5418, 5419, 60110 for both base ports, and
            // 4196. tcpClientPort and udpDevicePort go through their setters and are written
            // straight back to the file; the other three only fill fields.
            this.fileName = fileName;
            _port1 = IniFileHelper.GetInt("device", "port1", 5418, fileName);
            _port2 = IniFileHelper.GetInt("device", "port2", 5419, fileName);
            tcpClientPort = IniFileHelper.GetInt("base", "tcpClientPort", 60110, fileName);
            udpDevicePort = IniFileHelper.GetInt("base", "udpDevicePort", 60110, fileName);
            _ykPort = IniFileHelper.GetInt("device", "ykPort", 4196, fileName);
        }

        /// <summary>
        /// Each setter updates the cached value and the INI file together.
        /// </summary>
        public int port1
        {
            get
            {
                return _port1;
            }
            set
            {
                _port1 = value;
                IniFileHelper.WriteInt("device", "port1", value, fileName);
            }
        }

        public int tcpClientPort
        {
            get
            {
                return _tcpClientPort;
            }
            set
            {
                _tcpClientPort = value;
                IniFileHelper.WriteInt("base", "tcpClientPort", value, fileName);
            }
        }

        public int udpDevicePort
        {
            get
            {
                return _udpDevicePort;
            }
            set
            {
                _udpDevicePort = value;
                IniFileHelper.WriteInt("base", "udpDevicePort", value, fileName);
            }
        }

        public int port2
        {
            get
            {
                return _port2;
            }
            set
            {
                _port2 = value;
                IniFileHelper.WriteInt("device", "port2", value, fileName);
            }
        }

        public int ykPort
        {
            get
            {
                return _ykPort;
            }
            set
            {
                _ykPort = value;
                IniFileHelper.WriteInt("device", "ykPort", value, fileName);
            }
        }

        //私有的构造函数，防止外面可以创建本类的对象
        private Config()
        {

        }
    }
}
