/*
 * Counterpart of the per-instrument notification for messages tied to no single side, with the
 * same key and status type.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.Utils;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications
{
    public interface IOneWindowSidelessNotification
    {
        string Key { get; }

        ConnectDetectStatusType StatusType { get; }

        /// <summary>
        /// Unlike the per-instrument test, no single instrument is passed in; only the selection,
        /// detected instruments and conflicts.
        /// </summary>
        bool ShouldBeDisplayed(ReadOnlySideable<IInstrumentData> oneWindowSelection,
            IEnumerable<IInstrumentData> detectedInstruments,
            ReadOnlySideable<ConnectConflictType[]> connectionConflicts);
    }
}
