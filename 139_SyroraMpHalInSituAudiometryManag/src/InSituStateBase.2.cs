/*
 * Base of the in-situ state machine. It holds the session, port, services and cached tone settings
 * shared by all states, and makes every operation throw InvalidOperationException naming the
 * current StateName, so each subclass overrides only what it allows. The first constructor builds
 * the initial state from the session. The copy constructor lets the controller move to a new state
 * while carrying all cached values except StateName, which each subclass sets itself.
 */
namespace Syrora.MpHal.InSituAudiometryManager;

using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.WorkflowProcessor;

/// <summary>
/// Defines the base state of InSitu mode.
/// </summary>
#pragma warning disable CA1810 // Initialize reference type static fields inline
internal class InSituStateBase
{
    public InSituStateBase(string sessionId, string port, IWorkflowProcessor workflowProcessor, IChipService chipService)
    {
        SessionId = sessionId;
        Port = port;
        WorkflowProcessor = workflowProcessor;
        ChipService = chipService;

        // Stays empty until activation stores the OriginalProgram returned by the program change.
        OriginalProgram = Array.Empty<byte>();
        var session = ChipService.GetSessionData(sessionId);
        // The port must appear in the session's detected instruments, otherwise no state object
        // can be created.
        if (!session.DetectedInstruments.TryGetValue(port, out var instruments))
        {
            throw new ArgumentException("Port is either invalid or not supported by InsituAudiometry", "Port");
        }

        // -1 marks that no value has been sent yet, so unless a caller requests -1, the first tone
        // start sends frequency and level configuration.
        Frequency = -1;
        SignalLevel = -1;
        InstrumentDetails = instruments;
    }

    public InSituStateBase(InSituStateBase state)
    {
        // Copy all constructor parameters member values.
        SessionId = state.SessionId;
        Port = state.Port;
        WorkflowProcessor = state.WorkflowProcessor;
        ChipService = state.ChipService;
        // The array reference is shared between states, not copied.
        OriginalProgram = state.OriginalProgram;
        OriginalMutedState = state.OriginalMutedState;
        Frequency = state.Frequency;
        SignalLevel = state.SignalLevel;
        // Carrying the cached tone settings lets a return from talk-over skip configuration for
        // unchanged values.
        StimulusType = state.StimulusType;
        InstrumentDetails = state.InstrumentDetails;
    }

    public IChipService ChipService { get; }

    public double Frequency { get; protected set; }

    public InstrumentDetails InstrumentDetails { get; }

    public bool OriginalMutedState { get; protected set; }

    public byte[] OriginalProgram { get; protected set; }

    public string Port { get; protected set; }

    public string SessionId { get; protected set; }

    public double SignalLevel { get; protected set; }

    /// <summary>
    /// Set by each subclass constructor and used in every exception message below.
    /// </summary>
    public string StateName { get; protected set; }

    public IWorkflowProcessor WorkflowProcessor { get; }

    /// <summary>
    /// Only UnitializedInSituState overrides this, so activation is possible only from the initial
    /// state.
    /// </summary>
    public virtual Task ActivateAsync()
    {
        throw new InvalidOperationException("Cannot activate in " + StateName);
    }

    public virtual Task DeactivateAsync()
    {
        throw new InvalidOperationException("Cannot deactivate in " + StateName);
    }

    /// <summary>
    /// Null until the first tone start, so that call always sends ConfigureInsituAudiometryType.
    /// </summary>
    public string StimulusType { get; protected set; }

    /// <summary>
    /// Start continuous tones.
    /// </summary>
    /// <param name="signalLevel">Sound level in dB HL.</param>
    /// <param name="frequency">Tone frequency (Hz).</param>
    /// <returns>A task.</returns>
    public virtual Task StartPureToneAsync(double signalLevel, double frequency)
    {
        throw new InvalidOperationException("Cannot run " + nameof(StartPureToneAsync) + " in " + StateName);
    }

    /// <summary>
    /// Start an InSitu audiometry continuous pulsed tones.
    /// </summary>
    /// <param name="signalLevel">Sound level in dB HL.</param>
    /// <param name="frequency">Tone frequency (Hz).</param>
    /// <returns>A task.</returns>
    public virtual Task StartPulsedTonesAsync(double signalLevel, double frequency)
    {
        throw new InvalidOperationException("Cannot run " + nameof(StartPulsedTonesAsync) + " in " + StateName);
    }

    /// <summary>
    /// Start an InSitu audiometry single pulsed tone.
    /// </summary>
    /// <param name="signalLevel">Sound level in dB HL.</param>
    /// <param name="frequency">Tone frequency (Hz).</param>
    /// <returns>A task.</returns>
    public virtual Task StartSinglePulsedToneAsync(double signalLevel, double frequency)
    {
        throw new InvalidOperationException("Cannot run " + nameof(StartSinglePulsedToneAsync) + " in " + StateName);
    }

    public virtual Task StopTonesAsync()
    {
        throw new InvalidOperationException("Cannot stop tones in " + StateName + " state");
    }

    public virtual Task StartTalkOverAsync()
    {
        throw new InvalidOperationException("Cannot start talkover in " + StateName + " state");
    }

    public virtual Task StopTalkOverAsync()
    {
        throw new InvalidOperationException("Cannot stop talkover in " + StateName + " state");
    }
}
#pragma warning restore CA1810 // Initialize reference type static fields inline
