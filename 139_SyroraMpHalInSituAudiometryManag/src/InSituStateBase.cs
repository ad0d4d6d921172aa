/*
 * Shared base for the in-situ states. It holds the session, port, workflow and chip services, plus
 * the program and mute state to restore. By default it refuses activate, tone and talk-over
 * requests with InvalidOperationException, and subclasses override what their state allows. The
 * copy constructor passes the services and the saved originals from one state to the next.
 * Deactivation restores the saved program and mute state in one workflow call, and noise
 * measurement averages the levels that a workflow action returns.
 */
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.WorkflowProcessor;
using System.Linq;

namespace Syrora.MpHal.InSituAudiometryManager
{
    internal abstract class InSituStateBase
    {
        protected string StateName { get; set; }
        protected string SessionId { get; }
        protected string Port { get; }

        protected IWorkflowProcessor WorkflowProcessor { get; set; }

        protected IChipService ChipService { get; set; }

        /// <summary>
        /// Not copied by the copy constructor, so, like Frequency and SignalLevel, it returns to
        /// its default in every new state.
        /// </summary>
        protected string StimulusType { get; set; } = "Unknown";

        /// <summary>
        /// Together with OriginalProgram, carried across every transition and used by
        /// DeactivateAsync to put the instrument back.
        /// </summary>
        protected bool OriginalMutedState { get; set; } = false;

        protected string OriginalProgram { get; set; }

        protected double Frequency { get; set; } = 0.0;

        protected double SignalLevel { get; set; } = 0.0;

        protected InSituStateBase(string sessionId, string port, IWorkflowProcessor workflowProcessor, IChipService chipService)
        {
            this.SessionId = sessionId;
            this.Port = port;
            this.WorkflowProcessor = workflowProcessor;
            this.ChipService = chipService;
        }

        protected InSituStateBase(InSituStateBase state)
        {
            this.SessionId = state.SessionId;
            this.Port = state.Port;

            this.WorkflowProcessor = state.WorkflowProcessor;
            this.ChipService = state.ChipService;

            OriginalMutedState = state.OriginalMutedState;
            OriginalProgram = state.OriginalProgram;
        }

        public virtual Task ActivateAsync()
        {
            // Thrown synchronously, so the controller's general catch logs it and keeps the
            // current state.
            throw new System.InvalidOperationException($"Cannot activate in { StateName } state");
        }

        public virtual Task DeactivateAsync()
        {
            var sessionData = ChipService.GetSessionData(SessionId);

            // Skips the restore only when the session lists its detected instruments and this port
            // is not among them. If DetectedInstruments is null, the comparison null == false is
            // false and the restore runs.
            if (sessionData.DetectedInstruments?.ContainsKey(Port) == false)
                return Task.CompletedTask;

            // A silent program change back to the saved program; it is listed first in the array
            // passed to ExecuteActivitiesAsync, followed by the mute command.
            ChipActivity programChange = new ChipActivity()
            {
                Name = "ProgramChange",
                Command = new ProgramChangeChipCommand()
                {
                    Program = OriginalProgram,
                    Silent = true
                }
            };
            // Chooses Mute or Unmute from the saved original mute state.
            ActionActivity muteHiActivityCommand = new ActionActivity()
            {
                Name = "MuteHI",
                Input =
                {
                    ["State"] = OriginalMutedState ? "Mute" : "Unmute"
                }
            };

            return WorkflowProcessor.ExecuteActivitiesAsync(SessionId, Port, new Activity[] { programChange, muteHiActivityCommand });
        }

        public virtual async Task<double> GetBackgroundNoiseLevelAsync()
        {
            ActionActivity getNaglLevelAction = new ActionActivity()
            {
                Name = "GetCompressionNogleLevel"
            };

            ActionActivityResult result = await this.WorkflowProcessor.ExecuteActionActivityAsync(SessionId, Port, getNaglLevelAction).ConfigureAwait(false);
            // A missing key or an empty array yields 0. Otherwise the value must be a double
            // array, and it is averaged; for example, 40, 50 and 60 give 50.
            if (result.Output.TryGetValue("level_dB", out object levelValue))
            {
                double[] levelArray = (double[])levelValue;
                if (levelArray.Length > 0)
                {
                    return levelArray.Average();
                }
            }
            return 0;
        }
        
        public virtual Task StartPulsedTonesAsync(double signalLevel, double frequency)
        {
            throw new System.InvalidOperationException($"Cannot play tones in { StateName } state");
        }

        public virtual Task StartSinglePulsedToneAsync(double signalLevel, double frequency)
        {
            throw new System.InvalidOperationException($"Cannot play tones in { StateName } state");
        }

        public virtual Task StartPureToneAsync(double signalLevel, double frequency)
        {
            throw new System.InvalidOperationException($"Cannot play tones in { StateName } state");
        }

        public virtual Task StopTonesAsync()
        {
            throw new System.InvalidOperationException($"Cannot stop tones in { StateName } state");
        }

        public virtual Task StartTalkOverAsync()
        {
            throw new System.InvalidOperationException($"Cannot start talk over in { StateName } state");
        }

        public virtual Task StopTalkOverAsync()
        {
            throw new System.InvalidOperationException($"Cannot stop talk over in { StateName } state");
        }
    }
}
