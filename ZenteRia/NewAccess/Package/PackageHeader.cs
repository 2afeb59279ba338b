/*
 * Builds the fixed-size binary header placed in front of each outgoing package. perpareHeader
 * writes the public fields at fixed offsets and stamps the current time. It then encrypts the
 * padded current user name with a key taken partly from header bytes, and stores the result from
 * offset 23. Multi-byte fields are written through DataFillBytes at offsets 5, 7, 9, 13 and 17.
 */
using SysaniaCommon;
using SysaniaCommon.Text;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Struct;
using System;
using System.Text;

namespace ZenteRia.NewAccess.Package
{
    public class PackageHeader
    {
        ///<summary>
        //标志位字节 55 AA 标志。
        ///</summary> 
        public byte[] titleFlag;
        ///<summary>
        //包头长度-默认31
        ///</summary> 
        public byte headerLength;
        ///<summary>
        //来源，无固定，可任意终端号
        ///</summary> 
        public byte srcTunnelIndex;
        ///<summary>
        //目的终端号
        ///</summary> 
        public byte targetTunnelIndex;
        ///<summary>
        //包长度
        ///</summary> 
        public UInt16 totalLenght;
        ///<summary>
        //拆分包总数量
        ///</summary> 
        public UInt16 totalPackageCount;
        ///<summary>
        //当前拆分包序号
        ///</summary> 
        public UInt16 currentPackageIndex;
        ///<summary>
        //包类型
        ///</summary> 
        public byte packageType;
        ///<summary>
        //设备类型
        ///</summary> 
        public byte deviceType;
        ///<summary>
        //设备编号
        ///</summary> 
        public UInt32 deviceId;
        ///<summary>
        //时间
        ///</summary> 
        public byte[] time;
        ///<summary>
        //用户注册码
        ///</summary> 
        public String userSign;
        ///<summary>
        //准备头信息
        ///</summary> 
        public byte[] perpareHeader()
        {
            // The two marker bytes are written as constants rather than taken from a field.
            var header = new byte[ConstBackTag.HEADERLENGTH];
            header[0] = 0x55;
            header[1] = 0xAA;
            // A zero headerLength is replaced by the default and written back to the field, so
            // later calls and readers see the non-zero value.
            if (this.headerLength == 0)
            {
                this.headerLength = ConstBackTag.HEADERLENGTH;
            }
            header[2] = this.headerLength;
            header[3] = this.srcTunnelIndex;
            header[4] = this.targetTunnelIndex;
            DataFillBytes.fillUShort(header, this.totalLenght, 5);
            DataFillBytes.fillUShort(header, this.totalPackageCount, 7);
            DataFillBytes.fillUShort(header, this.currentPackageIndex, 9);
            header[11] = this.packageType;
            header[12] = this.deviceType;
            DataFillBytes.fillUInt(header, this.deviceId, 13);
            // The header time is always the moment of this call; the time field is not read here.
            DataFillBytes.fillDateTime(header, DateTime.Now, 17);
            //后面加密
           
            //用户签名需要前编号解密
            var signStr=NewAccessConfig.Instance.currentUser.PadRight(8,'\n');
            var signArry = System.Text.Encoding.ASCII.GetBytes(signStr);
            var updateId = new byte[16];
            // The 16-byte key is header bytes 13 to 22 (the device id and the bytes written from
            // offset 17) followed by 6 fixed ASCII bytes. It must be built after those fields are
            // filled, and a different device id or time gives a different key.
            Array.Copy(header,13,updateId,0,10);

            var mixed = System.Text.Encoding.ASCII.GetBytes("ALANDL");//固定字符
            Array.Copy(mixed,0,updateId,10,6);
            ImportDll.encrypt(signArry, updateId);
            //加密方法已将数据更改，加密后一定要用回填到包头里。
            Array.Copy(signArry, 0, header, 23, signArry.Length);

            return header;
        }
    }
   
}
