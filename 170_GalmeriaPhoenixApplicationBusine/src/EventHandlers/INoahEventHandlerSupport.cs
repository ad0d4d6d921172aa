namespace Galmeria.Phoenix.Application.BusinessTierFacade.EventHandlers
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic.Office;

    /// <summary>
    /// Inteface exposing common functionality to event handlers
    /// </summary>
    public interface INoahEventHandlerSupport
    {
        /// <summary>
        /// actSpecificReprescription and isActImpacted are passed separately, so an audiogram
        /// change can also touch the ACT.
        /// </summary>
        void RaiseReprescriptionSuggestedDueToChangedAudiogram(string fittingSessionId, StrictSide[] sidesToReprescribe, bool isActImpacted, bool changedInOffice, bool actSpecificReprescription);

        void RaiseReprescriptionSuggestedDueToChangedAct(string fittingSessionId, StrictSide[] sidesToReprescribe, bool changedInOffice);

        /// <summary>
        /// Reported per office client rather than per fitting session.
        /// </summary>
        void RaiseNewAudiogramHandled(OfficeClientId officeClientId, bool isAudiogramImpacted, bool isActImpacted);

        /// <summary>
        /// T is the event payload type passed to action; eventType is supplied separately.
        /// </summary>
        void Subscribe<T>(Type eventType, Action<T> action)
            where T : PhoenixEvent<T>, new();

        /// <summary>
        /// blockingDialog chooses whether the confirmation blocks the caller.
        /// </summary>
        void RequestInSituConfirmation(bool blockingDialog);

        /// <summary>
        /// Returns true if the currently selected audiogram is an "InSitu" audiogram
        /// </summary>
        /// <returns>True if the selected audiogram is an InSitu audiogram</returns>
        bool IsInSituAudiogramSelected();

        /// <summary>
        /// Returns true if the current view is the InSitu view.
        /// </summary>
        bool IsInSituViewActive();
    }
}
