namespace ZenteRia.NewAccess.Package.Send
{
    using ZenteRia.NewAccess.Constant;

    /// <summary>
    /// The send register package.
    /// </summary>
    public class SendRegisterPackage : SendBase
    {
        /// <summary>
        /// The package name.
        /// </summary>
        public override string packageName
        {
            get
            {
                return "注册包";
            }
        }

        /// <summary>
        /// The pack type.
        /// </summary>
        public override PackageType packType
        {
            get
            {
                // A register package has no payload of its own, only the base framing for this
                // type.
                return PackageType.RegisterCmd;
            }
        }
    }
}
