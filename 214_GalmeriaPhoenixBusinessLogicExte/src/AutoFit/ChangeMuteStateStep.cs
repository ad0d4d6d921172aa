/*
 * Sets the instrument's mute state to one requested value for each configured side, and waits
 * until each change has completed. For each side it reads the current state through the utility
 * facade. Only when that state differs does it start an asynchronous set, whose callback releases
 * the shared ProgrammingAutoResetEvent on the measurement context. The context's
 * IsAffectingMuteState flag is raised while the sides are changed. The step does nothing at all
 * when no medium connection can be found for reading.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal class ChangeMuteStateStep : IMeasurementStep
    {
        internal enum MuteState
        {
            Muted,
            Unmuted
        }

        private readonly Lazy<IUtilityManagerFacade>    utilityManagerFacade;
        private readonly Lazy<IMediumConnectionStorage> sessionStorage;
        private readonly IMeasurementContext            context;
        private readonly string                         fittingSessionId;
        private readonly RemMeasurementConfiguration    config;
        private readonly bool                           halMuteValue;

        public ChangeMuteStateStep(
            Lazy<IUtilityManagerFacade>    utilityManagerFacade,
            Lazy<IMediumConnectionStorage> sessionStorage,
            IMeasurementContext            context,
            string                         fittingSessionId,
            RemMeasurementConfiguration    config,
            MuteState                      muteState)
        {
            this.utilityManagerFacade = utilityManagerFacade;
            this.sessionStorage       = sessionStorage;
            this.context              = context;
            this.fittingSessionId     = fittingSessionId;
            this.config               = config;
            // Turns the enum into the boolean the facade expects: Muted gives true and Unmuted
            // gives false.
            this.halMuteValue         = muteState == MuteState.Muted;
        }

        public void Perform()
        {
            if (!sessionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out var mediumConnectionSession))
            {
                return;
            }

            context.IsAffectingMuteState = true;

            foreach (var side in config.Side)
            {
                bool isCurrentlyMuted = utilityManagerFacade.Value.IsMuted(mediumConnectionSession, side);

                if (isCurrentlyMuted != halMuteValue)
                {
                    // The event is cleared before the call starts, so a stale signal cannot
                    // release Hold before this side's change has finished.
                    context.ProgrammingAutoResetEvent.Reset();
                    utilityManagerFacade.Value.SetMutedAsync(mediumConnectionSession, side, halMuteValue, this.MuteStateChanged);
                    // Blocks until MuteStateChanged runs, so the sides are changed one after
                    // another and never at the same time.
                    context.ProgrammingAutoResetEvent.Hold();
                }
            }

            context.IsAffectingMuteState = false;
        }

        private void MuteStateChanged()
        {
            context.ProgrammingAutoResetEvent.Continue();
        }
    }
}
