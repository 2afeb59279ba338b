/*
 * Adds no handling: processing only refreshes the link and sends the standard echo.
 */
namespace MidaNo.Package
{
    public class NopPackage:PackageBase
    {
        public NopPackage(byte[] buffer)
            : base(buffer)
        {
        }
    }
}
