using System;
using System.Linq;
// using Galmeria.Phoenix.Application.BusinessTierFacade.Fitting.Audiometry.AcsAudiometry;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.EventHandlers
{
    /// <summary>
    /// Decides whether a new hearing test from the patient records system should ask the clinician
    /// to confirm the in-situ audiogram.
    /// </summary>
    [Export(typeof(INewAudiogramInSituSupport))]
    public class NewAudiogramInSituSupport : INewAudiogramInSituSupport
    {
        private readonly Lazy<ISessionManager> sessionManager;
        private readonly Lazy<INoahEventHandlerSupport> noahEventHandlerSupport;
        private readonly Lazy<IOfficeSessionManager> officeSessionManager;
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;

        [ImportingConstructor]
        public NewAudiogramInSituSupport(Lazy<ISessionManager> sessionManager, Lazy<INoahEventHandlerSupport> noahEventHandlerSupport,
            Lazy<IOfficeSessionManager> officeSessionManager, Lazy<IOfficeClientManager> officeClientManager, Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager)
        {
            this.sessionManager = sessionManager;
            this.noahEventHandlerSupport = noahEventHandlerSupport;
            this.officeSessionManager = officeSessionManager;
            this.officeClientManager = officeClientManager;
            this.clinicalDataManager = clinicalDataManager;
            this.instrumentSelectionManager = instrumentSelectionManager;
        }

        /// <summary>
        /// Determines if the In-Situ Audiogram should be displayed.
        /// </summary>
        /// <param name="newAudiogramAvailableEvent">The new audiogram event.</param>
        /// <param name="fittingSessionId">The fitting session identifier.</param>
        /// <returns>True if established In-Situ Audiogram should be displayed.</returns>
        public bool ShouldInSituBeDisplayed(NewAudiogramAvailableEvent newAudiogramAvailableEvent, string fittingSessionId)
        {
            // Both conditions must hold: in-situ must be in use with at least one instrument
            // selected, and the new data must differ from what the session holds.
            return this.UsesInSituAudiogram(fittingSessionId) && this.IsSessionDataDifferent(newAudiogramAvailableEvent);
        }

        /// <summary>
        /// Used when in session has not been loaded, and hence fittingSessionId not known.
        /// Determines if the In-Situ Audiogram should be displayed.
        /// </summary>
        /// <param name="newAudiogramAvailableEvent">The new audiogram event.</param>
        /// <returns>True if established In-Situ Audiogram should be displayed.</returns>
        public bool ShouldInSituBeDisplayed(NewAudiogramAvailableEvent newAudiogramAvailableEvent)
        {
            OfficeClientId officeClientId = newAudiogramAvailableEvent.ClientId;
            if (officeClientId == null)
            {
                return false;
            }
            bool hasInSituBeenEstablished = this.sessionManager.Value.HasInSituAudiogram(officeClientId.ToString());

            if (!hasInSituBeenEstablished)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determines if uses In-Situ Audiogram.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <returns>True if uses In-Situ Audiogram.</returns>
        public bool UseInSitu(string sessionId)
        {
            if (this.noahEventHandlerSupport.Value.IsInSituViewActive())
            {
                // ACS audiometry is in focus - In-Situ view is shown.
                // we want the state of toggle button to immediately change results of the model calculations
                return this.noahEventHandlerSupport.Value.IsInSituAudiogramSelected();
            }

            // requesting settings information instead of raw value since the setting is not legacy
            return this.clinicalDataManager.Value.GetUseInSituAudiogramSetting(sessionId);
        }

        /// <summary>
        /// Compares a new client audiogram with data from the latest measured in session audiogram.
        /// </summary>
        /// <param name="newAudiogramAvailableEvent">New audiogram event.</param>
        /// <returns>True if the data is different.</returns>
        private bool IsSessionDataDifferent(NewAudiogramAvailableEvent newAudiogramAvailableEvent)
        {
            OfficeClientId officeClientId = newAudiogramAvailableEvent.ClientId;
            // The client's session summary decides which comparison applies below.
            OfficeClientSessionSummary officeClientSession = this.officeSessionManager.Value.LoadClientSessionSummary(officeClientId);

            // Means that an audiogram ID is defined in the ACF file.
            if (!officeClientSession.HasActiveSession)
            {
                // Clinician is importing an ACT File.
                return newAudiogramAvailableEvent.IsFromOffice;
            }

            // Data is compared only when the active session is not the newest validated one. In
            // that case the newest client audiogram is checked against the active session's
            // measured audiogram.
            if (!this.IsLastSession(officeClientSession.ActiveSessionId)) 
            {
                Sideable<OfficeAudiogramSet> measuredAudiograms = this.officeSessionManager.Value.LoadSession(officeClientSession.ActiveSessionId).AudiogramData?.Audiogram;
                Sideable<OfficeAudiogramSet> clientAudiogram = this.officeClientManager.Value.LoadLatestAudiogram(officeClientId).Audiogram;

                return this.SessionAndClientACAudiogramsDiffer(measuredAudiograms, clientAudiogram); 
            }
            else
            {
                // This would be the case, when ACF file has been imported to a session with audiogram in it.
                // Imported AC Audiogram should always be different from the one found in a session.
                return newAudiogramAvailableEvent.IsFromOffice;
            }
        }

        /// <summary>
        /// A session with no instrument on either side never counts as using in-situ, whatever the
        /// setting says.
        /// </summary>
        private bool UsesInSituAudiogram(string sessionId)
        {
            return this.UseInSitu(sessionId) && this.HasAnyInstrument(sessionId);
        }

        private bool HasAnyInstrument(string sessionId)
        {
            Sideable<InstrumentKey> instruments = this.instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId);
            return instruments.HasSide(StrictSide.Left) || instruments.HasSide(StrictSide.Right);
        }

        /// <summary>
        /// Only air-conduction audiograms are compared, and only for sides the client audiogram
        /// has. If the session has no data for such a side, it counts as different. If the client
        /// audiogram is null, the result is false.
        /// </summary>
        private bool SessionAndClientACAudiogramsDiffer(Sideable<OfficeAudiogramSet> measuredAudiograms, Sideable<OfficeAudiogramSet> clientAudiogram)
        {
            if (clientAudiogram != null && clientAudiogram.HasSide(StrictSide.Left))
            {
                if (!clientAudiogram.Left.ACAudiogram.Equals(measuredAudiograms?.Left?.ACAudiogram))
                {
                    return true;
                }
            }
            if (clientAudiogram != null && clientAudiogram.HasSide(StrictSide.Right))
            {
                if (!clientAudiogram.Right.ACAudiogram.Equals(measuredAudiograms?.Right?.ACAudiogram))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The ids are compared by their string form, not by reference.
        /// </summary>
        private bool IsLastSession(OfficeSessionId officeSessionId)
        {
            return this.GetLastSessionId(officeSessionId.ClientId).ToString() == officeSessionId.ToString();
        }

        /// <summary>
        /// Newest means latest CreationDate. First() throws if the client has no validated session
        /// with instruments.
        /// </summary>
        private OfficeSessionId GetLastSessionId(OfficeClientId clientId)
        {
            return this.sessionManager.Value.LoadValidatedOfficeSessionsWithInstruments(clientId.ToString())
                .OrderByDescending(s => s.CreationDate).First().SessionId.FromXmlString<OfficeSessionId>();
        }
    }
}
