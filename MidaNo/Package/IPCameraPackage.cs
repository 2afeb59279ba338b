/*
 * Reads an IPCamera record out of a reply buffer through the native GetIpCamera call and reports
 * whether the pending SendIPCameraRequest accepted it. The value returned by getNCard gates
 * everything: at zero or below, no event is raised and handleRequest is not called.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ZenteRia.Model.Event;
using MidaNo.Request;

namespace MidaNo.Package
{
    public class IPCameraPackage : AccessPackage
    {
        public IPCameraPackage(byte[] buffer)
            : base(buffer)
        { 
        }

        /// <summary>
        /// 获取到的IP摄像头删除
        /// </summary>
        public bool delted { get; set; }

        protected override void handlePackage()
        {
            IPCamera card = new IPCamera();
            if (getNCard(ref card) > 0)
            {
                SendIPCameraRequest request = currentDevice.getCurrentRequest(false) as SendIPCameraRequest;
                if (request != null)
                {
                    // The request's doUpdate alone decides which of the two camera events is
                    // raised.
                    if (request.doUpdate(card))
                    {
                        generateEvent(GenerateEventType.IPCameraSuccess, -1);
                    }
                    else
                    {
                        generateEvent(GenerateEventType.IPCameraFaild, -1);
                    }
                }
                // This runs for any positive count, even when the current request is not a
                // SendIPCameraRequest and no event was raised.
                handleRequest();
            }
        }

        /// <summary>
        /// 回读权限删除
        /// </summary>
        /// <param name="cardList"></param>
        private void readingBackAccessPri(List<CARD_INFO_V4> cardList)
        {
            foreach (CARD_INFO_V4 card in cardList)
            {
                if (card.Deleted == 0)
                {
                    card.setDelete();
                    localDataBase.localRequestOk(card.TempinfoToInsertIntoDatabase(currentDevice.di), null);
                }
            }
        }

        protected int getNCard(ref IPCamera card)
        {
            IntPtr pIntPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IPCamera)));
            // The native call fills card in place through the ref parameter, and its return value
            // is the number that handlePackage tests against zero.
            int n = ImportDll.GetIpCamera(buffer, ref card);
            Marshal.FreeHGlobal(pIntPtr);
            return n;
        }
    }
}
