/*
 * Declares the stdcall entry points of AtmCabinManager.dll that the cabin code calls. HYManagement
 * first registers each cabin with HYCM_AddCabin, then calls HYCM_Start with its message callback,
 * and later uses SetParam and GetParam per cabin. Every function returns an int status.
 */
using System;
using System.Runtime.InteropServices;

namespace MidaNo.HY
{
    public class HYSDK
    {
        /// <summary>
        /// AtmCabinManager 启动函数
        /// </summary>
        /// <param name="QueryPort">服务端查询柜体信息端口</param>
        /// <param name="EventPort">服务端接收柜体事件端口</param>
        /// <param name="cbMess">消息回调</param>        
        /// <param name="lUser">用户自定数据，消息返回type = COMM_FIFT_CMD 时 该参数为媒体播放事件中的 media id，type = COMM_SIXTEEN_CMD 时 该参数为调控屏升级中的升级进程, 其他类型 设置为 0</param>
        [DllImport("AtmCabinManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HYCM_Start(UInt16 QueryPort, UInt16 EventPort, FCMMessCallback cbMess, int lUser = 0);

        /// <summary>
        /// Counterpart to HYCM_Start.
        /// </summary>
        [DllImport("AtmCabinManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HYCM_Stop();

        /// <summary>
        /// Each cabin is identified to the library by the IPAddr and DUID in AC_DEV_INFO, passed by
        /// reference.
        /// </summary>
        [DllImport("AtmCabinManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HYCM_AddCabin(ref AC_DEV_INFO info);

        [DllImport("AtmCabinManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HYCM_RemoveCabin(ref AC_DEV_INFO info);

        [DllImport("AtmCabinManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HYCM_ClearCabin(ref AC_DEV_INFO info);


        [DllImport("AtmCabinManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HYCM_RemoteControl(ref AC_DEV_INFO info, int Type, int subType,int voice=0);

        /// <summary>
        /// HYManagement sends the seven-byte clock payload through this call with Type HY_TIME_SYNC
        /// and size equal to the array length.
        /// </summary>
        [DllImport("AtmCabinManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HYCM_SetParam(ref AC_DEV_INFO info, int Type, byte[] data, int size);

        /// <summary>
        /// size goes in as the buffer's capacity and comes back by reference. HYManagement treats a
        /// return of 0 as success before reading the buffer.
        /// </summary>
        [DllImport("AtmCabinManager.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HYCM_GetParam(ref AC_DEV_INFO info, int Type, byte[] data, ref int size);

    }
}
