/*
 * Processes fingerprint tunnel parameters from an access device. The five values either complete a
 * pending UpdateAccessFingerRequest, raising an OK or failed event, or are read back into
 * accessDevice. On read-back they are written to the f1 to f5 and dc columns of access_dev,
 * followed by a region tree refresh.
 */
using System;
using ZenteRia.Model.Event;
using SysaniaCommon;

namespace MidaNo.Package
{
    /// <summary>
    /// 通道参数
    /// </summary>
    public class FingerTunnelPackage : TunnelPackage
    {
        public FingerTunnelPackage(Byte[] buffer) : base(buffer) { }

        protected override void handlePackage()
        {
            Byte[] retval = new byte[5];

            // GetFingerMoton fills the five-byte retval; a false return leaves the packet
            // unhandled.
            if (ImportDll.GetFingerMoton(buffer, retval))
            {
                Request.UpdateAccessFingerRequest request = currentDevice.getCurrentRequest(false) as Request.UpdateAccessFingerRequest;
                if (request != null)
                {
                    //指纹的门更新
                    if (request.doUpdateFingerTunnel(retval))
                    {
                        this.generateEvent(GenerateEventType.UpdateFingerTunnelOK);
                    }
                    else
                    {
                        this.generateEvent(GenerateEventType.UpdateFingerTunnelFaild);
                    }
                    this.handleRequest();
                }
                else
                {
                    // true selects the fingerprint side, whose f1 to f5 values are written below;
                    // placeholder 5 is di and 6 is dc.
                    accessDevice.updateDoors(retval, true);
              
                    localDataBase.localRequestOk(string.Format("update access_dev set " +
                        "f1={0},f2={1},f3={2},f4={3},f5={4},dc={6}" +
                        " where di={5}", accessDevice.f1, accessDevice.f2, accessDevice.f3, accessDevice.f4, accessDevice.f5, currentDevice.di, accessDevice.dc), null);
                    // Only the read-back path refreshes the region tree; the request path does
                    // not.
                    handleRequestAction(new RequestFactory.PackageRequestFactory.RefreshRegionTreeRequestFactory());
                }

              

            }
        }

    }
}
