using System;

using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.BusinessLogic.TechnicalMeasurementManager
{
    [Export("Implementation", typeof(ITechnicalMeasurementManager), IsSingleton = true)]
    class TechnicalMeasurementManager : ITechnicalMeasurementManager, ILoggable
    {
        private readonly IFittingEngineEventBroker callback;
        private readonly ISessionStorage sessionStorage;
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        private readonly IFittingManagerFacade fittingManagerFacade;
        readonly Lazy<ILogging<TechnicalMeasurementManager>> logging;

        [ImportingConstructor]
        public TechnicalMeasurementManager(IFittingEngineEventBroker callback,
            ISessionStorage sessionStorage,
            IMediumConnectionStorage mediumConnectionStorage,
            IFittingManagerFacade fittingManagerFacade,
            [Instance(IsOptional = true)] Lazy<ILogging<TechnicalMeasurementManager>> logging = null)
        {
            this.logging = logging;
            this.callback = callback;
            this.sessionStorage = sessionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.fittingManagerFacade = fittingManagerFacade;
        }

        public ILogging Logging
        {
            // Logging is optional; without an injected logger this yields null.
            get { return logging?.Value; }
        }

        /// <summary>
        /// Notify the FittingEngine that the technical mode has been written,
        /// passing the mode now stored for the side.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id</param>
        /// <param name="side">The ear side</param>
        private void OnWriteComplete(string fittingSessionId, StrictSide side)
        {
            // No callback means nothing to notify, so the read of the connection is skipped.
            if (callback != null)
            {
                MediumConnectionSession mediumConnection;
                if (!mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out mediumConnection))
                {
                    return;
                }

                // With no per-side holder stored, the completion is not reported at all.
                if(mediumConnection.CurrentTechnicalMode != null)
                {
                    callback.TechnicalMeasurementWriteCompleted(fittingSessionId, side,
                        mediumConnection.CurrentTechnicalMode.Value(side));
                }
            }
        }

        /// <summary>
        /// Notify the FittingEngine that writing the technical mode failed.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id</param>
        /// <param name="side">The ear side</param>
        private void OnWriteFailure(string fittingSessionId, StrictSide side)
        {
            callback?.TechnicalMeasurementWriteFailure(fittingSessionId, side, "Failed to write mode to the instrument");
        }

        /// <summary>
        /// Initialize the technical mode of the side to off
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id</param>
        /// <param name="side">The ear side</param>
        public void Initialize(string fittingSessionId, StrictSide side)
        {
            TechnicalMode defaultMode = TechnicalMode.Off;

            IMediumConnectionSessionTransaction mediumSession;
            if (mediumConnectionStorage.TryFindMediumConnectionForWrite(fittingSessionId, out mediumSession))
            {
                using (mediumSession)
                {
                    if (mediumSession.Session.CurrentTechnicalMode == null)
                    {
                        mediumSession.Session.CurrentTechnicalMode = new Sideable<TechnicalMode>();
                    }

                    // Only the given side is reset; the other side keeps whatever mode it already
                    // held.
                    mediumSession.Session.CurrentTechnicalMode.Assign(side, defaultMode);
                    mediumSession.Commit();
                }
            }
            // Initialized is reported with Off even when no medium connection was found and
            // nothing was stored, so callers cannot take this as proof that the session holds Off.
            callback.TechnicalMeasurementInitialized(fittingSessionId, side, defaultMode);
        }

        /// <summary>
        /// Deactivate all technical modes.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id</param>
        /// <param name="side">The ear side</param>
        public void Reset(string fittingSessionId, StrictSide side)
        {
            // Reset goes through the normal write path, so it also needs a valid session and
            // reports completion or failure like any other write.
            PersistSetting(fittingSessionId, side, TechnicalMode.Off);
        }

        /// <summary>
        /// Apply the new setting to the hardware
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id</param>
        /// <param name="side">The ear side</param>
        /// <param name="setting">Requested technical mode.</param>
        public void PersistSetting(string fittingSessionId, StrictSide side, TechnicalMode setting)
        {
            // The fitting session is checked before the medium connection: without session data
            // the facade cannot be called, so the call is only logged and neither success nor
            // failure is reported.
            SessionData currentFSData = sessionStorage.GetSessionForRead(fittingSessionId);
            if (currentFSData == null)
            {
                this.Log().Error("PersistSetting: Invalid session {0}: call ignored", fittingSessionId);
                return;
            }

            IMediumConnectionSessionTransaction mediumSession;
            // When no medium connection can be opened for write, the hardware is never touched and
            // no callback is raised, so the caller hears nothing back.
            if (mediumConnectionStorage.TryFindMediumConnectionForWrite(fittingSessionId, out mediumSession))
            {
                using (mediumSession)
                {
                    bool commandResult = false;
                    if (setting == TechnicalMode.Off)
                    {
                        commandResult = fittingManagerFacade.DeactivateTechnicalMode(currentFSData, side);
                    }
                    else
                    {
                        commandResult = fittingManagerFacade.ActivateTechnicalMode(currentFSData, side, setting);
                    }

                    // The stored mode changes only after the instrument accepted the command, so
                    // the session never records a mode the hardware did not take.
                    if (commandResult)
                    {
                        // The per-side holder is created on first use; a session may reach here
                        // without Initialize having run for either side.
                        if (mediumSession.Session.CurrentTechnicalMode == null)
                        {
                            mediumSession.Session.CurrentTechnicalMode = new Sideable<TechnicalMode>();
                        }

                        mediumSession.Session.CurrentTechnicalMode.Assign(side, setting);
                        // Commit comes before the notification so the completion handler reads the
                        // new mode back from storage rather than the old one.
                        mediumSession.Commit();
                        // The write transaction is still open here; OnWriteComplete opens a
                        // separate read of the same connection.
                        OnWriteComplete(fittingSessionId, side);
                        return;
                    }
                    // A failed hardware write leaves the stored mode unchanged and only raises the
                    // failure callback.
                    OnWriteFailure(fittingSessionId, side);
                }
            }
        }

        /// <summary>
        /// Return all setable settings of the technical measurement manager.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id</param>
        /// <param name="side">The ear side</param>
        public TechnicalMode[] GetAvailableSettings(string fittingSessionId, StrictSide side)
        {
            // The modes the device layer enters, each once: Off (its Inactive, back to the session's
            // active program) and the technical programs A, B and N; the arguments are not used.
            return new[] { TechnicalMode.Off, TechnicalMode.A, TechnicalMode.B, TechnicalMode.N };
        }

        /// <summary>
        /// Return the current setting stored in the medium connection session
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id</param>
        /// <param name="side">The ear side</param>
        public TechnicalMode GetCurrentSetting(string fittingSessionId, StrictSide side)
        {
            MediumConnectionSession mediumSession;
            if (!mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out mediumSession))
            {
                // Without a medium connection, or without a stored holder below, Off is returned,
                // matching the mode Initialize would have assigned.
                return TechnicalMode.Off;
            }

            Sideable<TechnicalMode> currentTechnicalMode = mediumSession.CurrentTechnicalMode;
            if (currentTechnicalMode == null)
            {
                return TechnicalMode.Off;
            }

            return currentTechnicalMode.Value(side);
        }
    }
}
