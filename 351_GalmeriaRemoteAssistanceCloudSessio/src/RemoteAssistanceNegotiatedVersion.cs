namespace Galmeria.RemoteAssistance.CloudSessionInterface
{
    using System;
    using System.Collections.Generic;
    using GALMERIA.RemoteAssistance.Common;

    /// <summary>
    /// The outcome of a version negotiation. The app (HAL side) is told NegotiationSuccessful, VersionMismatch or
    /// NegotiationFailed; the fitting software (HCP side) VersionNegotiatedFromBothSides, VersionNegotiatedFromRemote,
    /// KeepVersion, ResetVersion or DowngradeVersion. VersionNegotiatedFromBothSides is the version both sides run:
    /// the fitting software's business logic reads it as UpdateHalVersion (take the negotiated HAL version, open the
    /// channels) and its state controller as Run (the visit can start); VersionNegotiatedFromRemote is an accepted
    /// version the remote side has proposed, not yet run by both.
    /// </summary>
    public enum VersionNegotiationAction
    {
        NegotiationSuccessful,
        NegotiationFailed,
        VersionMismatch,
        VersionNegotiatedFromRemote,
        VersionNegotiatedFromBothSides,
        KeepVersion,
        ResetVersion,
        DowngradeVersion,
        Run = VersionNegotiatedFromBothSides,
        UpdateHalVersion = VersionNegotiatedFromBothSides
    }

    /// <summary>The versions both sides offered in a negotiation.</summary>
    public class SupportedVersions
    {
        public List<Version> HcpBlVersions { get; set; } = new List<Version>();

        public List<Version> HcpHalVersions { get; set; } = new List<Version>();

        public List<Version> EndUserBlVersions { get; set; } = new List<Version>();

        public List<Version> EndUserHalVersions { get; set; } = new List<Version>();

        /// <summary>True when the fitter's side offers a version newer than any the user's side has.</summary>
        public bool HcpHasGreaterVersions { get; set; }
    }

    /// <summary>The outcome of a version negotiation (public setters for XML round trips).</summary>
    public class RemoteAssistanceNegotiatedVersion
    {
        public VersionNegotiationAction Action { get; set; }

        public Version BLVersion { get; set; }

        public Version HALVersion { get; set; }

        public List<string> HearingInstrumentBrands { get; set; }

        public SupportedVersions SupportedVersions { get; set; }
    }

    /// <summary>
    /// What one side supports: version ranges of the BL and HAL interfaces, the channels of each
    /// (and those without versioning), the hearing-instrument brands and the application.
    /// </summary>
    public class SupportedVersionsAndChannels
    {
        public SupportedVersionsAndChannels(Range<Version> blInterfaceVersions, Range<Version> halInterfaceVersions, IList<string> blChannels, IList<string> halChannels, IList<string> notVersionedChannels, List<string> hearingInstruments, string applicationIdentifier)
        {
            BlInterfaceVersions = blInterfaceVersions;
            HalInterfaceVersions = halInterfaceVersions;
            BlChannels = blChannels ?? new List<string>();
            HalChannels = halChannels ?? new List<string>();
            NotVersionedChannels = notVersionedChannels ?? new List<string>();
            HearingInstruments = hearingInstruments ?? new List<string>();
            ApplicationIdentifier = applicationIdentifier;
        }

        public Range<Version> BlInterfaceVersions { get; }

        public Range<Version> HalInterfaceVersions { get; }

        public IList<string> BlChannels { get; }

        public IList<string> HalChannels { get; }

        public IList<string> NotVersionedChannels { get; }

        public List<string> HearingInstruments { get; }

        public string ApplicationIdentifier { get; }
    }
}
