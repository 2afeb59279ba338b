/*
 * Reads ten password strings from a fingerprint device packet. If an UpdateFingerPasswordRequest
 * is pending, the strings are checked against it, an OK or failed event is raised, and
 * handleRequest moves on. The strings go to ACCESS_PWD with PT 1 when there is no such request or
 * the check fails.
 */
using System;
using System.Collections.Generic;
using ZenteRia.Model.Event;
using MidaNo.Request;

namespace MidaNo.Package
{
    /// <summary>
    /// 指纹机报文处理：读取指纹机密码
    /// </summary>
    public class FingerPasswordPackage : PasswordPackage
    {
        public FingerPasswordPackage(Byte[] buffer)
            : base(buffer)
        {

        }


        protected override void handlePackage()
        {
            List<string> pwd = getPsw();
            // Anything other than exactly ten strings leaves the packet unhandled.
            if (pwd.Count == 10)
            {
                //是否请求更新指纹机密码
                UpdateFingerPasswordRequest request = currentDevice.getCurrentRequest(false) as UpdateFingerPasswordRequest;
                if (request != null)
                {
                    if (request.doUpdateFingerPassword(pwd))
                    {
                        this.generateEvent(GenerateEventType.UpdateFingerPassworkdOK);
                    }
                    else
                    {
                        //读取设备密码
                        this.generateEvent(GenerateEventType.UpdateFingerPassworkdFaild);
                        // PT 1 marks the fingerprint-device row, unlike readbackPassword's default
                        // of 0.
                        readbackPassword(pwd, 1);
                    }
                    this.handleRequest();
                }
                else
                {
                    //读取设备密码
                    readbackPassword(pwd, 1);
                }
            }

         
        }

        private void readingBackFinished()
        {
            currentDevice.addRequest(new SendAccessPriRequest(this.currentDevice));
            currentDevice.addRequest(new SendPriGroupRequest(this.currentDevice));

        }
    }
}
