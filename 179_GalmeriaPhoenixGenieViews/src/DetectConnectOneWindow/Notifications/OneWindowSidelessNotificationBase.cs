/*
 * Base for notifications that judge the whole left/right selection instead of a single instrument.
 * Subclasses get the instrument selection support through a protected property, plus helpers for
 * four checks: whether remote assistance is on, whether the two selected instruments are
 * cofittable, whether both sides are present and supported, and whether either side reports a
 * given conflict. Both lazy dependencies are resolved only when a helper that needs them first
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications
{
    /// <summary>
    /// Base class for the ConnectDetect one window notification.
    /// </summary>
    public abstract class OneWindowSidelessNotificationBase : IOneWindowSidelessNotification
    {
        /// <summary>
        /// Private, so subclasses reach it only through IsRemoteAssistanceOn.
        /// </summary>
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="OneWindowSidelessNotificationBase" /> class.
        /// </summary>
        /// <param name="instrumentSelectionSupport">The instrument selection support.</param>
        /// <param name="remoteAssistanceStatus">Remote assistance status.</param>
        protected OneWindowSidelessNotificationBase(Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport, Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus)
        {
            this.InstrumentSelectionSupport = instrumentSelectionSupport;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
        }

        /// <inheritdoc />
        public abstract string Key { get; }

        /// <inheritdoc />
        public abstract ConnectDetectStatusType StatusType { get; }

        /// <inheritdoc />
        public abstract bool ShouldBeDisplayed(ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments, ReadOnlySideable<ConnectConflictType[]?> connectionConflicts);

        protected Lazy<IInstrumentSelectionSupport> InstrumentSelectionSupport { get; }

        protected CofittableStatus GetCofittableStatus(ReadOnlySideable<IInstrumentData> oneWindowSelection)
        {
            // Resolves the lazy support on first use and passes the left instrument key first,
            // then the right one.
            return this.InstrumentSelectionSupport.Value.AreCofittable(oneWindowSelection.Left.InstrumentKey, oneWindowSelection.Right.InstrumentKey);
        }

        protected bool IsRemoteAssistanceOn()
        {
            // Any state other than off counts as on.
            return !this.remoteAssistanceStatus.Value.IsOff;
        }

        protected static bool AreBothInstrumentsPresentAndSupported(ReadOnlySideable<IInstrumentData> oneWindowSelection)
        {
            // All four flags must hold, so a present but unsupported instrument on either side
            // makes this false.
            return oneWindowSelection.Left.IsPresent && oneWindowSelection.Right.IsPresent && oneWindowSelection.Left.IsSupported && oneWindowSelection.Right.IsSupported;
        }

        protected static bool HasConnectionConflict(ReadOnlySideable<ConnectConflictType[]?> connectionConflicts, ConnectConflictType conflict)
        {
            // True if either side's list contains the conflict. A null list on one side gives
            // null, and null == true is false, so that side simply does not count.
            return connectionConflicts.Left?.Contains(conflict) == true || connectionConflicts.Right?.Contains(conflict) == true;
        }
    }
}
