using System;
using System.ComponentModel.Composition;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Names a protocol implementation and the protocol build and name it speaks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ProtocolVersionAttribute : Attribute
    {
        public ProtocolVersionAttribute(string protocol)
        {
            Protocol = protocol;
        }

        public string Protocol { get; }

        public string ProtocolBuild { get; set; }

        public string ProtocolName { get; set; }
    }

    /// <summary>
    /// Exports a protocol implementation to MEF under the NautilusProtocol contract.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ExportProtocolAAttribute : ExportAttribute
    {
        public ExportProtocolAAttribute()
            : base(typeof(NautilusProtocol))
        {
        }
    }
}
