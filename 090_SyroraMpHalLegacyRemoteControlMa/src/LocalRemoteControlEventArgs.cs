namespace Syrora.MpHal.LegacyRemoteControlManager;

using System;

/// <summary>
/// Base class for all connection info event args.
/// </summary>
public class ConnectionInfoEventArgs : EventArgs
{
    /// <summary>
    /// Session id.
    /// </summary>
    public string SessionId { get; }

    /// <summary>
    /// Port.
    /// </summary>
    public string Port { get; }

    /// <summary>
    /// Protected so these args are only created through a derived event type, which keeps every
    /// event tied to a session and port.
    /// </summary>
    protected ConnectionInfoEventArgs(string sessionId, string port)
    {
        // Session and port are stored as given, with no null check, so handlers must not assume
        // they are set.
        this.SessionId = sessionId;
        this.Port = port;
    }
}

/// <summary>
/// Event args used when the current program is changed
/// </summary>
public class ProgramChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    /// Program ID
    /// </summary>
    public int ProgramId { get; }
    /// <summary>
    /// The id is the one passed to SetProgramAsync and matches ProgramInfo.Id.
    /// </summary>
    public ProgramChangedEventArgs(string sessionId, string port, int programId) : base(sessionId, port)
    {
        this.ProgramId = programId;
    }
}

/// <summary>
/// Event args used when the volume parameters are changed
/// </summary>
public class VolumeChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    /// Volume settings.
    /// </summary>
    public VolumeInfo Volume { get; }
    /// <summary>
    /// Volume may be null because the constructor does not check it.
    /// </summary>
    public VolumeChangedEventArgs(string sessionId, string port, VolumeInfo volume) : base(sessionId, port)
    {
        this.Volume = volume;
    }
}

/// <summary>
/// Event args used when the volume ranges are changed.
/// </summary>
public class VolumeRangesChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    /// Volume ranges.
    /// </summary>
    public VolumeRanges Ranges { get; }
    public VolumeRangesChangedEventArgs(string sessionId, string port, VolumeRanges ranges) : base(sessionId, port)
    {
        this.Ranges = ranges;
    }
}

/// <summary>
/// Event args used when the battery level or lifespan are changed.
/// </summary>
public class BatteryInfoChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    /// Battery info
    /// </summary>
    public BatteryInfo BatteryInfo { get; }
    /// <summary>
    /// The same BatteryInfo instance is held, not copied, so changing it later changes what
    /// handlers see.
    /// </summary>
    public BatteryInfoChangedEventArgs(string sessionId, string port, BatteryInfo batteryInfo) : base(sessionId, port)
    {
        BatteryInfo = batteryInfo;
    }
}

/// <summary>
/// Event args used when the tinnitus modulation settings are changed.
/// </summary>
public class TinnitusModulationChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    /// Tinnitus modulation info.
    /// </summary>
    public TinnitusModulationInfo ModulationInfo { get; }
    public TinnitusModulationChangedEventArgs(string sessionId, string port, TinnitusModulationInfo modulationInfo) : base(sessionId, port)
    {
        this.ModulationInfo = modulationInfo;
    }
}

/// <summary>
/// Event args used when the program info version is changed.
/// </summary>
public class ProgramInfoVersionChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    /// Program info version number.
    /// </summary>
    public int VersionNumber { get; }
    public ProgramInfoVersionChangedEventArgs(string sessionId, string port, int versionNumber) : base(sessionId, port)
    {
        this.VersionNumber = versionNumber;
    }
}

/// <summary>
/// Event args used when the tinnitus band attentation settings are changed.
/// </summary>
public class TinnitusBandAttenuationChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    /// Tinnitus band attenuations.
    /// </summary>
    public int[] BandAttenuation { get; }
    /// <summary>
    /// The array is held by reference, so a caller that reuses it after raising the event changes
    /// what handlers read.
    /// </summary>
    public TinnitusBandAttenuationChangedEventArgs(string sessionId, string port, int[] bandAttenuation) : base(sessionId, port)
    {
        this.BandAttenuation = bandAttenuation;
    }
}

/// <summary>
/// Event args used when the streaming band gains are changed.
/// </summary>
public class StreamingBandGainsChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    /// Streaming band gains.
    /// </summary>
    public int[] BandGainsDb { get; }

    /// <summary>
    /// Held by reference like the tinnitus attenuations; the same array as passed is what handlers
    /// read.
    /// </summary>
    public StreamingBandGainsChangedEventArgs(string sessionId, string port, int[] bandGainsDb) : base(sessionId, port)
    {
        this.BandGainsDb = bandGainsDb;
    }
}

/// <summary>
/// Event args used when the streaming state is changed.
/// </summary>
public class StreamingStateChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    /// Streaming state.
    /// </summary>
    public StreamingStateInfo StreamingState { get; }
    /// <summary>
    /// StreamingStateInfo holds a byte array, so this reference and its contents are shared with
    /// the sender.
    /// </summary>
    public StreamingStateChangedEventArgs(string sessionId, string port, StreamingStateInfo streamingState) : base(sessionId, port)
    {
        this.StreamingState = streamingState;
    }
}

/// <summary>
/// Event args used when the noise suppression boost is enabled or disabled.
/// </summary>
public class NoiseSuppressionBoostChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    /// Whether the functionality is enabled or not.
    /// </summary>
    public bool Enabled { get; }
    public NoiseSuppressionBoostChangedEventArgs(string sessionId, string port, bool enabled) : base(sessionId, port)
    {
        this.Enabled = enabled;
    }
}

/// <summary>
/// Event args used when the hearing environment info is changed.
/// </summary>
public class HearingEnvironmentVersion6ChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    /// Changed hearing environment info.
    /// </summary>
    public HearingEnvironmentInfoVersion6 Environment { get; }
    /// <summary>
    /// One event per hearing environment version, so handlers subscribe to the version their device
    /// reports.
    /// </summary>
    public HearingEnvironmentVersion6ChangedEventArgs(string sessionId, string port, HearingEnvironmentInfoVersion6 environment) : base(sessionId, port)
    {
        this.Environment = environment;
    }
}

/// <summary>
/// Event args used when the hearing environment info acquired from a device implementing the IState version 7 interface is changed.
/// </summary>
public class HearingEnvironmentVersion7ChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    /// Changed hearing environment info
    /// </summary>
    public HearingEnvironmentInfoVersion7 Environment { get; }
    public HearingEnvironmentVersion7ChangedEventArgs(string sessionId, string port, HearingEnvironmentInfoVersion7 environment) : base(sessionId, port)
    {
        this.Environment = environment;
    }
}

/// <summary>
/// Event args used when the hearing environment info acquired from a device implementing the IState version 8 interface is changed.
/// </summary>
public class HearingEnvironmentVersion8ChangedEventArgs : ConnectionInfoEventArgs
{
    /// <summary>
    /// Changed hearing environment info
    /// </summary>
    public HearingEnvironmentInfoVersion8 Environment { get; }
    public HearingEnvironmentVersion8ChangedEventArgs(string sessionId, string port, HearingEnvironmentInfoVersion8 environment) : base(sessionId, port)
    {
        this.Environment = environment;
    }
}
