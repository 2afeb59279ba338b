/*
 * Handles a device reply to an access-valid send. When the device's current request is a
 * FourGSendAccessValidRequest, byte 26 of the reply is compared with that request's value to pick
 * a success or failure event. handleRequest is then called whether or not such a request was
 * found.
 */
using MidaNo.Request;
using ZenteRia.Model.Event;

namespace MidaNo.Package
{
    public class AccessValidPackage : AccessPackage
    {
        public AccessValidPackage(byte[] buffer)
            : base(buffer) 
        {
        }

        protected override void handlePackage()
        {
            FourGSendAccessValidRequest request = currentDevice.getCurrentRequest(false) as FourGSendAccessValidRequest;
            if (request!=null)
            {
                // Only the single byte at offset 26 is checked, and any difference counts as a
                // failed send.
                if (request.acesssValue == buffer[26])
                {
                    generateEvent(GenerateEventType.AccessValidSendSucess, -1);
                }
                else
                {
                    generateEvent(GenerateEventType.AccessValidSendFaild, -1);
                }
            }
            handleRequest();
        }
    }
}
