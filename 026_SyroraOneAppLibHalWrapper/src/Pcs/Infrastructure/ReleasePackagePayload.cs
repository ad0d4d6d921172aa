/*
 * Immutable holder for a port name, a generic model number and a version, all set once through the
 * constructor.
 */
using System;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pcs.Infrastructure;

internal sealed class ReleasePackagePayload
{
    public string Port { get; }
    public uint GenericModelUid { get; }
    public Version Version { get; }

    public ReleasePackagePayload(string port, uint genericModelUid, Version version)
    {
        Port = port;
        GenericModelUid = genericModelUid;
        Version = version;
    }
}
