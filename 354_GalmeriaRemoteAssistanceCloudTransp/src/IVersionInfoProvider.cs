namespace Galmeria.RemoteAssistance.CloudTransportInterface
{
    using System;
    using System.Collections.Generic;
    using GALMERIA.RemoteAssistance.Common;

    public enum VersionInfoProviderType
    {
        Bl,
        Hal,
        NoVersioning
    }

    /// <summary>The channels one interface (BL, HAL or unversioned) offers and the range of its versions it accepts.</summary>
    public interface IVersionInfoProvider
    {
        IList<string> SupportedChannels { get; }

        Range<Version> SupportedVersionRange { get; }
    }
}
