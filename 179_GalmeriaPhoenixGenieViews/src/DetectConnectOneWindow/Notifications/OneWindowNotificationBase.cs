/*
 * Defines the shared shape of per-instrument notifications in the one-window detect flow. Each
 * subclass supplies a text key, a status type and a ShouldBeDisplayed test. That test gets one
 * instrument together with the whole selection, the detected instruments and the per-side
 * conflicts, and subclasses can use the helper here to check one conflict list.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.Utils;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;


namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications
{
    /// <summary>
    /// Base class for the ConnectDetect one window notification.
    /// </summary>
    public abstract class OneWindowNotificationBase : IOneWindowNotification
    {
        /// <inheritdoc />
        public abstract string Key { get; }

        /// <inheritdoc />
        public abstract ConnectDetectStatusType StatusType { get; }

        /// <inheritdoc />
        public abstract bool ShouldBeDisplayed(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments, ReadOnlySideable<ConnectConflictType[]?> connectionConflicts);

        protected static bool HasConnectionConflict(IEnumerable<ConnectConflictType>? connectionConflicts, ConnectConflictType conflict)
        {
            // A null conflict list counts as no conflict, so the result is false rather than an
            // exception.
            return connectionConflicts?.Contains(conflict) ?? false;
        }
    }
}
