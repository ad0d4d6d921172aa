/*
 * Absorbing fault state of the in-situ state machine: every operation except deactivation throws
 * TaskCanceledException at once, so callers cannot play tones, read noise or switch talk-over
 * until they deactivate. The controller enters this state whenever a state call throws an
 * OperationCanceledException, and leaves it only through DeactivateAsync, which here completes
 * immediately without the base class's restore workflow.
 */
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.WorkflowProcessor;
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.InSituAudiometryManager
{
    /// <summary>
    /// In-Situ state machine - High-Level States:
    /// 1. Fail state
    ///     Instructions:  Ignoring everything until a deactivate has been called.
    /// </summary>
    internal class FaultedInSituState : InSituStateBase
    {
        /// <summary>
        /// Carries over the session, port, services and the saved original program and mute state;
        /// tone settings fall back to their defaults.
        /// </summary>
        public FaultedInSituState(InSituStateBase state) : base(state)
        {
            StateName = "FaultedState";
        }

        public override Task ActivateAsync()
        {
            // Thrown synchronously rather than as a faulted task; since TaskCanceledException
            // derives from OperationCanceledException, the controller catches it and builds a new
            // faulted state from this one.
            throw new TaskCanceledException($"FaultedInSituState - ignoring all operations until DeactivateAsync");
        }

        public override Task DeactivateAsync()
        {
            // Completes without sending the program change or mute commands, so the saved program
            // and mute state are not restored before the controller moves to the deactivated
            // state.
            return Task.FromResult(false);
        }

        public override Task<double> GetBackgroundNoiseLevelAsync()
        {
            throw new TaskCanceledException($"FaultedInSituState - ignoring all operations until DeactivateAsync");
        }

        public override Task StartPulsedTonesAsync(double signalLevel, double frequency)
        {
            throw new TaskCanceledException($"FaultedInSituState - ignoring all operations until DeactivateAsync");
        }

        public override Task StartSinglePulsedToneAsync(double signalLevel, double frequency)
        {
            throw new TaskCanceledException($"FaultedInSituState - ignoring all operations until DeactivateAsync");
        }

        public override Task StartPureToneAsync(double signalLevel, double frequency)
        {
            throw new TaskCanceledException($"FaultedInSituState - ignoring all operations until DeactivateAsync");
        }

        public override Task StopTonesAsync()
        {
            throw new TaskCanceledException($"FaultedInSituState - ignoring all operations until DeactivateAsync");
        }

        public override Task StartTalkOverAsync()
        {
            throw new TaskCanceledException($"FaultedInSituState - ignoring all operations until DeactivateAsync");
        }

        public override Task StopTalkOverAsync()
        {
            throw new TaskCanceledException($"FaultedInSituState - ignoring all operations until DeactivateAsync");
        }
    }
}
