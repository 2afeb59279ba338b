using ZenteRia.NewAccess.Package.Business;

namespace ZenteRia.NewAccess.Constant
{
    public static class DefaultValue
    {
        /// <summary>Business of a client's "sync device events" command.</summary>
        public const PackageMapBusEnum ClientBusPackageType = PackageMapBusEnum.SyncDevEventsCmd;
    }
}
