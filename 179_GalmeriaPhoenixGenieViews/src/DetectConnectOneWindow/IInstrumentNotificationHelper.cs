using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow
{
    /// <summary>
    /// Works out which statuses are shown for instruments during detection and replacement.
    /// </summary>
    public interface IInstrumentNotificationHelper
    {
        /// <summary>
        /// Returns appropriate notifications for specified instruments.
        /// </summary>
        /// <param name="instrumentData">Instrument data to be checked.</param>
        /// <param name="selection">Current instrument selection.</param>
        /// <param name="detectedInstruments">ALl detected instruments.</param>
        /// <param name="filter">Collection of individual notification keys which shall be returned.
        /// If filter is <c>null</c> all notifications are returned.</param>
        /// <param name="connectionConflicts">Current connection conflicts per side.</param>
        /// <returns></returns>
        IEnumerable<ConnectDetectStatus> GetNotifications(IInstrumentData instrumentData,
                                                          ReadOnlySideable<IInstrumentData> selection,
                                                          IEnumerable<IInstrumentData> detectedInstruments,
                                                          IEnumerable<string> filter,
                                                          ReadOnlySideable<ConnectConflictType[]> connectionConflicts);

        /// <summary>
        /// Returns appropriate side-less notifications for specified instruments.
        /// </summary>
        /// <param name="selection">Current instrument selection.</param>
        /// <param name="detectedInstruments">ALl detected instruments.</param>
        /// <param name="filter">Collection of individual notification keys which shall be returned.
        /// If filter is <c>null</c> all notifications are returned.</param>
        /// <param name="connectionConflicts">Current connection conflicts for all sides.</param>
        /// <returns></returns>
        IEnumerable<ConnectDetectStatus> GetSidelessNotifications(ReadOnlySideable<IInstrumentData> selection,
                                                                  IEnumerable<IInstrumentData> detectedInstruments,
                                                                  IEnumerable<string> filter,
                                                                  ReadOnlySideable<ConnectConflictType[]> connectionConflicts);

        /// <summary>
        /// Updates the smart speaker status of the target while replacing, taking into account all
        /// detected instruments and the sides in the session.
        /// </summary>
        void UpdateSmartSpeakerStatusInReplacement(IInstrumentData target,
            IInstrumentData[] allDetectedInstruments,
            StrictSide[] sessionSides);

        /// <summary>
        /// The same update during detection, where only the target instrument is looked at.
        /// </summary>
        void UpdateSmartSpeakerStatusInDetection(IInstrumentData target);
    }
}
