/*
 * Abstract AccessPackage base for tunnel-parameter packets that only passes the buffer to its
 * base.
 */
using System;

namespace MidaNo.Package
{
    /// <summary>
    /// 通道参数
    /// </summary>
    public abstract class TunnelPackage : AccessPackage
    {

        public TunnelPackage(Byte[] buffer) : base(buffer) { }

    }
}
