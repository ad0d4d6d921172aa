using System;
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    [ServiceContract]
    public interface IInstrumentSelectionManager
    {
        /// <summary>
        /// Kept only for existing callers; use GetInstrumentSelectionSnapshot instead.
        /// </summary>
        [Obsolete("This method should not be used, it is meant to be refactored away. If you have any questions or need for the method in this form, please contact JDOE, ASMI or BLEE")]
        [OperationContract]
        Sideable<InstrumentKey> SyncedOnQueueQueryGetInstrumentSelection(string fittingSessionId);
                
        /// <summary>
        /// Gets the current instrument selection for a fitting session
        /// </summary>
        /// <param name="fittingSessionId">The id for a fitting session</param>
        /// <returns>Returns the instrument selection, this method does not guarantee that the instruments has been loaded yet, to verify this see the "Status" property of the returned instruments</returns>
        [OperationContract, Phoenix.SkipQueue]
        Sideable<InstrumentKey> GetInstrumentSelectionSnapshot(string fittingSessionId);
        
        /// <summary>
        /// One-way, so callers get no result or fault back; requestId lets the outcome be matched
        /// later.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SelectInstruments(string fittingSessionId, Sideable<InstrumentKey> newSelection, string requestId = null);

        /// <summary>
        /// Skips the queue and reports through its return value whether anything was invalidated
        /// for that side.
        /// </summary>
        [OperationContract, Phoenix.SkipQueue]
        bool InvalidateSmartSpeakerModuleData(string fittingSessionId, StrictSide side);

        [OperationContract(IsOneWay = true)]
        void UpdateBrandedStyleName(string fittingSessionId, Sideable<string> brandedStyleName);
        
        /// <summary>
        /// Overload that also passes the initial selection alongside the new one.
        /// </summary>
        [OperationContract(IsOneWay = true, Name = "SelectInstrumentsWithInitialSelection")]
        void SelectInstruments(string fittingSessionId, Sideable<InstrumentKey> newSelection, Sideable<InstrumentKey> initialSelection, string requestId = null);

        /// <summary>
        /// Gives one result per ear; allowDifferentRemovableSpeaker relaxes the match on removable
        /// speakers.
        /// </summary>
        [OperationContract, Phoenix.SkipQueue]
        Sideable<bool> AreSelectionsCompatible(Sideable<InstrumentKey> firstSelection, Sideable<InstrumentKey> secondSelection, bool allowDifferentRemovableSpeaker = false); // 179 InstrumentSelection asks for the plain match without the flag

        [OperationContract, Phoenix.SkipQueue]
        Sideable<bool> HasHigherOrEqualReleasePackageVersion(Sideable<InstrumentKey> thisSelection, Sideable<InstrumentKey> thanSelection);

        [OperationContract, Phoenix.SkipQueue]
        bool HasDifferentReleasePackageVersion(Sideable<InstrumentKey> currentSelection, Sideable<InstrumentKey> newSelection);

        [OperationContract, Phoenix.SkipQueue]
        bool UpdatedSideHasLatestReleasePackageVersion(Sideable<InstrumentKey> currentSelection, Sideable<InstrumentKey> newSelection);

        /// <summary>
        /// Runs synchronised with the queue so that the copy sees a settled session state.
        /// </summary>
        [OperationContract, Phoenix.SynchroniseQueue]
        void CopyInstrumentConfiguration(string sourceSessionId, string destinationSessionId, StrictSide side);
    }
}
