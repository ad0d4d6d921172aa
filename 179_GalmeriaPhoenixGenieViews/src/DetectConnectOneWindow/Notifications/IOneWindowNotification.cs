/*
 * One per-instrument notification: a key, a status type, and a test that decides whether it
 * appears.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.Utils;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications
{
    public interface IOneWindowNotification
    {
        /// <summary>
        /// The key is what a step's notifications filter lists to allow this notification.
        /// </summary>
        string Key { get; }

        ConnectDetectStatusType StatusType { get; }

        /// <summary>
        /// The test sees the instrument, the current left and right selection, every detected
        /// instrument and the connection conflicts for each side.
        /// </summary>
        bool ShouldBeDisplayed(IInstrumentData instrumentData,
                               ReadOnlySideable<IInstrumentData> oneWindowSelection,
                               IEnumerable<IInstrumentData> detectedInstruments,
                               ReadOnlySideable<ConnectConflictType[]> connectionConflicts);
    }
}
