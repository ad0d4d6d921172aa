/*
 * Sets up the peer identity and transport layer setting for the Telriria engine, and only when its
 * feature toggle is enabled. The peer id comes from a command line argument of the form
 * --peerId=value, which marks the instance as remote. Without that argument, a random id is
 * generated and the instance is local. The transport layer type is read from application settings
 * and defaults to "production". When the toggle is off, PeerId and TransportLayerType stay null
 * and IsRemote is false.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

[Export(typeof(ITelririaProgrammerEngine), IsSingleton = true)]
internal class TelririaProgrammerEngine : ITelririaProgrammerEngine, ILoggable
{
    private readonly IQueryFeatureTogglesConfiguration featureToggles;
    private readonly IEnvironmentWrapper environmentWrapper;
    private readonly IPhoenixApplicationSettings phoenixApplicationSettings;

    [ImportingConstructor]
    public TelririaProgrammerEngine(IQueryFeatureTogglesConfiguration featureToggles, IEnvironmentWrapper environmentWrapper, IPhoenixApplicationSettings phoenixApplicationSettings, [Instance(IsOptional = true)] ILogging<TelririaProgrammerEngine> logging = null)
    {
        Logging = logging;
        this.featureToggles = featureToggles;
        this.environmentWrapper = environmentWrapper;
        this.phoenixApplicationSettings = phoenixApplicationSettings;

        // With the toggle off, the constructor returns early and the get-only properties keep
        // their defaults.
        if (!this.featureToggles.IsEnabled(FeatureName.EnableTelririaEngine))
            return;

        var peerIdFromCommandLine = GetPeerIdFromCommandLine();
        // An argument "--peerId" with no value, or with more than one '=', yields null here and
        // falls back to a generated local id.
        if (string.IsNullOrEmpty(peerIdFromCommandLine))
        {
            PeerId = GeneratePeerId();
            IsRemote = false;
            Logging?.Info($"A1P PeerId={PeerId} was generated.");
        }
        else
        {
            PeerId = peerIdFromCommandLine;
            IsRemote = true;
            Logging?.Info($"A1P PeerId={PeerId} was passed through execution parameter.");
        }

        TransportLayerType = GetTransportLayerTypeFromPhoenixSettings();
        Logging?.Info($"A1P TransportLayerType={TransportLayerType}");
    }

    public string PeerId { get; }
    public bool IsRemote { get; }
    public string TransportLayerType { get; }

    /// <summary>
    /// Splits the id into groups of three joined by '-'. For example, "PA1B2C3D4" gives
    /// "PA1-B2C-3D4". An empty or null id gives an empty string.
    /// </summary>
    public string FormattedPeerId
    {
        get
        {
            if (string.IsNullOrEmpty(this.PeerId))
                return string.Empty;
            return string.Join("-", ChunksOfThree(this.PeerId));
        }
    }

    public ILogging Logging { get; }

    private string GetPeerIdFromCommandLine()
    {
        var args = environmentWrapper.GetCommandLineArgs();
        foreach (var arg in args)
        {
            // A prefix match, so only the first argument starting with "--peerId" is examined, and
            // the method returns on it.
            if (!arg.StartsWith("--peerId")) continue;

            var parts = arg.Split('=');
            // "--peerId=abc" gives "abc", while "--peerId" or "--peerId=a=b" give null.
            return parts.Length == 2
                ? parts[1]
                : null;
        }

        return null;
    }

    private string GeneratePeerId()
    {
        // "P" followed by the first eight hex digits of a new GUID in upper case, nine characters
        // in all, so FormattedPeerId shows three groups.
        return "P" + Guid.NewGuid().ToString().Replace("-", "").Substring(0, 8).ToUpper();
    }

    private string GetTransportLayerTypeFromPhoenixSettings()
    {
        var transportLayerType = phoenixApplicationSettings.LookupValue("TelririaTransportLayerType");

        // A null, empty or whitespace setting falls back to "production".
        if (string.IsNullOrWhiteSpace(transportLayerType))
            return "production";

        return transportLayerType;
    }

    /// <summary>
    /// Yields lazily, with a shorter last chunk when the length is not a multiple of three. For
    /// example, "ABCDEFGH" gives "ABC", "DEF" and "GH".
    /// </summary>
    internal static IEnumerable<string> ChunksOfThree(string s)
    {
        for (var index = 0; index < s.Length; index += 3)
            yield return s.Substring(index, Math.Min(3, s.Length - index));
    }
}
