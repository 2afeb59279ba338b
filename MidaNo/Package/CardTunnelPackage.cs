/*
 * Processes card-reader tunnel parameters from an access device. The five values either complete a
 * pending UpdateAccessReaderRequest, raising an OK or failed event, or are read back into
 * accessDevice and the access_dev row.
 */
using System;
using ZenteRia.Model.Event;

namespace MidaNo.Package
{
    /// <summary>
    /// 通道参数
    /// </summary>
    public class CardTunnelPackage : TunnelPackage
    {
        public CardTunnelPackage(Byte[] buffer) : base(buffer) { }

        protected override void handlePackage()
        {
            Byte[] retval = new byte[5];
            // GetReaderMoton fills the five-byte retval; a zero return leaves the packet
            // unhandled.
            if (ImportDll.GetReaderMoton(buffer, retval) != 0)
            {
                // The as cast turns any other pending request type into null, which takes the
                // read-back path.
                Request.UpdateAccessReaderRequest request = currentDevice.getCurrentRequest(false) as Request.UpdateAccessReaderRequest;
                if(request!=null)
                {
                    //刷卡的更新
                    if (request.doUpdateCardTunnel(retval))
                    {
                        this.generateEvent(GenerateEventType.UpdateCardTunnelOK);
                    }
                    else
                    {
                        this.generateEvent(GenerateEventType.UpdateCardTunnelFaild);
                    }
                    this.handleRequest();
                }
                else
                {
                    // false selects the reader side, whose r1 to r5 and dc values are written
                    // below.
                    accessDevice.updateDoors(retval, false);
                   

                    // Placeholder 5 is di and 6 is dc, so argument order differs from column
                    // order.
                    localDataBase.localRequestOk(string.Format("update access_dev set " +
                        "r1={0},r2={1},r3={2},r4={3},r5={4},dc={6}" +
                        " where di={5}", accessDevice.r1, accessDevice.r2, accessDevice.r3, accessDevice.r4, accessDevice.r5, currentDevice.di, accessDevice.dc), null);
                }
            }
        }
    }
}
