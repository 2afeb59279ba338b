/*
 * Common base for factories that run without an input SQL message, built through a parameterless
 * constructor.
 */
using MidaNo.Request;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.PackageRequestFactory
{
    public abstract class PackageRequestFactoryBase : RequestFactoryBase
    {
        public PackageRequestFactoryBase() { }

    }
}
