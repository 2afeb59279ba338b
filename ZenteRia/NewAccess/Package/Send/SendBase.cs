/*
 * Frames outgoing packages for the access device. Subclasses fill datas with body items, then call
 * getSendDatas or combolPackage. getSendDatas packs equal-sized items into as few packages as
 * possible, at about 2048 body bytes each. combolPackage instead cuts each item into frames of at
 * most 2048 bytes. Both paths reuse the single shared header object. For each package, both paths
 * rewrite its type, index, count and length, serialize it with perpareHeader, append any fixHeader
 * bytes and the body, and leave 4 trailing bytes for calcCrcFooter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Package.Business;
using SysaniaCommon;

namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// 发送包的基类
    /// </summary>
    public abstract class SendBase : PackgeBase
    {
        /// <summary>
        /// 包名称
        /// </summary>
        public abstract string packageName { get; }
        /// <summary>
        /// Derived classes often back this with their own fields. The constructor below reads it
        /// before those fields are set, so framing reads it again for every package.
        /// </summary>
        public abstract PackageType packType { get; }
        /// <summary>
        /// When not null, these bytes sit between the serialized header and the body, and their
        /// length counts in totalLenght.
        /// </summary>
        protected virtual byte[] fixHeader { get { return null; } }
        /// <summary>
        /// The packageType set here may be a subclass default. getOnePackage and combolFullPackage
        /// overwrite it before each header is serialized.
        /// </summary>
        public SendBase()
        {
            datas = new List<byte[]>();
            header.packageType = (byte)packType;
            // The target tunnel index here stays 1 unless a subclass overwrites the header.
            // SendTunnelPackage's tunnelIndex field does not change it.
            header.headerLength = 31; //在加密时会改变
            header.deviceType = 128;
            header.targetTunnelIndex = 1; //默认都是1通道
        }

        public PackageMapBusEnum mapToBus { get; set; }


        /// <summary>
        /// Holds body items in send order. Subclasses append to it before delegating to
        /// getSendDatas or combolPackage, and nothing here clears it.
        /// </summary>
        public List<byte[]> datas { get; private set; }
        /// <summary>
        /// 根据package和头信息生成一个包
        /// </summary>
        /// <param name="list"></param>
        /// <param name="currentPackage"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        protected byte[] getOnePackage(List<byte[]> list, byte currentPackage, byte totalCount)
        {
            header.packageType = (byte)packType;
            header.totalPackageCount = totalCount;
            header.currentPackageIndex = currentPackage;
            // The body length assumes every item has the length of the first item. For example, 3
            // items of 8 bytes give 24.
            if(list.Count > 0)
                header.totalLenght = (ushort)(list.Count * list[0].Length);
            else 
                header.totalLenght = 0;

            int fixHeaderSize = 0;
            //兼容超时 头部原先长度为31 传的长度
            if (fixHeader != null)
            {
                header.totalLenght += (ushort)fixHeader.Length;
                fixHeaderSize = fixHeader.Length;
            }

            byte[] headerBytes = header.perpareHeader();
            // The buffer holds the header, fixHeader, body and 4 extra bytes that calcCrcFooter
            // fills from the assembled package.
            byte[] packageByte = new byte[header.totalLenght + headerBytes.Length + 4];
            Array.Copy(headerBytes,0, packageByte, 0, headerBytes.Length);
            if (fixHeaderSize > 0)
                Array.Copy(fixHeader, 0, packageByte, headerBytes.Length, fixHeaderSize);

            //填充body 部分的内容
            for (int i = 0; i < list.Count; i++)
            {
                // Item i lands at i times its own length past the header, so items only line up
                // when all of them are the same size.
                Array.Copy(list[i], 0, packageByte, fixHeaderSize + headerBytes.Length + i * list[i].Length, list[i].Length);
            }
            //计算crc16校验码
            calcCrcFooter(packageByte);

            return packageByte;
        }
        /// <summary>
        /// 根据长度 获得发送数据
        /// </summary>
        /// <returns></returns>
        public virtual List<byte[]> getSendDatas()
        {
            List<byte[]> sendDatas = new List<byte[]>();
            // With no items, or an empty first item, one package with an empty body is sent as
            // package 1 of 1.
            if (datas.Count == 0 || datas[0].Length == 0)
            {
                byte[] packageBytes = getOnePackage(datas, 1, 1);
                sendDatas.Add(packageBytes);
                return sendDatas;
            }
            // For example, 8-byte items give 256 items per package.
            int onePackageSize = 2048 / datas[0].Length; //一个2k的大包里面有多少小包
            // A strict comparison is used, so exactly onePackageSize items takes the split path.
            // That path still yields one chunk, marked 1 of 1.
            if (datas.Count < onePackageSize)
            {
                byte[] packageBytes = getOnePackage(datas, 1, 1);
                sendDatas.Add(packageBytes);
                return sendDatas;
            }
            else
            {
                // For example, 600 items of 8 bytes split into chunks of 256, 256 and 88. They
                // become packages 1, 2 and 3 of 3.
                List<List<byte[]>> fenPackageList = new List<List<byte[]>>();
                int current = 0;
                while (current < datas.Count)
                {
                    List<byte[]> child = new List<byte[]>();
                    for (int i = 0; i < onePackageSize && current < datas.Count; current++, i++)
                    {
                        child.Add(datas[current]);
                    }
                    fenPackageList.Add(child);
                }
                for (int j = 0; j < fenPackageList.Count; j++)
                {
                    byte[] packageBytes = getOnePackage(fenPackageList[j], (byte)(1 + j), (byte)fenPackageList.Count);
                    sendDatas.Add(packageBytes);
                }
            }
            return sendDatas;
        }

        /// <summary>
        /// 将一个大包 组合成几个全包，分包后 修改每个包头中的totalpackageCount 和lenth 然后发送
        /// </summary>
        /// <returns></returns>
        public List<byte[]> combolPackage()
        {
            //需要大包
            if (datas != null && datas.Count > 0 && datas[0].Length != 0)
            {
                // Each datas item is treated as a complete body and cut on its own. The frames of
                // all items are concatenated in order.
                List<byte[]> packageList = new List<byte[]>();

                foreach (var data in datas)
                {
                    List<byte[]> packages = combolFullPackage(data);
                    if (packages != null && packages.Count > 0)
                    {
                        packageList.AddRange(packages);
                    }
                }
                return packageList;
            }
            // No data, or an empty first item, returns null rather than an empty list.
            return null;
        }

        protected List<byte[]> combolFullPackage(byte[] packageBody)
        {
            PackageType pType = packType;

            // For example, a 5000-byte body gives 3 frames.
            byte cutCount = (byte)Math.Ceiling(((double)packageBody.Length / 2048));
            List<byte[]> list = new List<byte[]>();
            for (ushort i = 1; i <= cutCount; i++)
            {
                header.packageType = (byte)packType;
                header.totalPackageCount = cutCount;
                header.currentPackageIndex = i;
                int lenth = 0;
                // In the 5000-byte example, frames 1 and 2 carry 2048 bytes each, and frame 3
                // carries 5000 - 4096 = 904.
                if (i < cutCount)
                {
                    header.totalLenght = 2048;
                }
                else if (i == cutCount)
                {
                    header.totalLenght = (ushort)(packageBody.Length - (i - 1) * 2048);
                }
                // The body byte count is kept apart from totalLenght because totalLenght then
                // grows by the fixHeader size.
                lenth = header.totalLenght;
                int fixHeaderSize = 0;
                //头部先前长度 31个字节 
                if (fixHeader != null)
                {
                    header.totalLenght += (ushort)fixHeader.Length;
                    fixHeaderSize = fixHeader.Length;
                }
                byte[] headerBytes = header.perpareHeader();
                byte[] packageByte = new byte[header.totalLenght + headerBytes.Length + 4];
                Array.Copy(headerBytes, 0, packageByte, 0, headerBytes.Length);
                if (fixHeaderSize > 0)
                    Array.Copy(fixHeader, 0, packageByte, headerBytes.Length, fixHeaderSize);

                //将数据部分 填充到包
                Array.Copy(packageBody,  (i - 1) * 2048, packageByte, fixHeaderSize + headerBytes.Length, lenth);
                                   
                pType = packType;

                //计算crc16校验码
                calcCrcFooter(packageByte);
                list.Add(packageByte);
            }
            return list;
        }
    }
}
