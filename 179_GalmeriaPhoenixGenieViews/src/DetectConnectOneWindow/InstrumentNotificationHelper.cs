/*
 * Builds the status messages shown for instruments in the detect-and-connect window, and sets each
 * instrument's smart speaker warning. Per-side notifications come from one of two injected sets,
 * real or simulated, chosen by whether the instrument is a real detected device. Each candidate
 * must have its key in the caller's filter and must report that it should be displayed, and the
 * results are sorted by status type. Sideless notifications follow the same filter rule but are
 * not sorted. Smart speaker status first fills in a missing speaker type from the variability
 * model. It then comes from the module's state, or from a wrong-side check that a feature toggle
 * switches between two rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow
{
    [Export(typeof(IInstrumentNotificationHelper))]
    public class InstrumentNotificationHelper : IInstrumentNotificationHelper
    {
        private const string SmartSpeakerFaultyStatusKey = "String.ConnectDetect.Wireless.SmartSpeaker.Faulty";
        private const string SmartSpeakerMissingStatusKey = "String.ConnectDetect.Wireless.SmartSpeaker.Missing";
        private const string SmartSpeakerOnWrongSideStatusKey = "String.ConnectDetect.Wireless.SmartSpeaker.WrongSide.Format(ReceiverSide)";

        private readonly IQueryVariabilityModel variabilityModel;
        private readonly IOneWindowNotification[] notificationsCollection;
        private readonly IOneWindowNotification[] simulatedInstrumentsNotificationsCollection;
        private readonly IOneWindowSidelessNotification[] sidelessNotificationsCollection;
        private readonly Lazy<Configuration.FeatureToggles.IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration;

        [ImportingConstructor]
        public InstrumentNotificationHelper(
            IQueryVariabilityModel variabilityModel, 
            IOneWindowNotification[] notifications,
            IOneWindowSimulatedInstrumentNotification[] simulatedInstrumentsNotifications,
            Lazy<Configuration.FeatureToggles.IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration,
            IOneWindowSidelessNotification[] sidelessNotifications)
        {
            this.variabilityModel = variabilityModel;
            notificationsCollection = notifications;
            // Simulated notifications are cast to the base interface, so GetNotifications can pick
            // either collection in a single conditional expression.
            simulatedInstrumentsNotificationsCollection = simulatedInstrumentsNotifications.Cast<IOneWindowNotification>().ToArray();
            this.queryFeatureTogglesConfiguration = queryFeatureTogglesConfiguration;
            sidelessNotificationsCollection = sidelessNotifications;

        }

        /// <summary>
        /// Throws when the instrument has no selected side. Only notifications whose key is in
        /// filter are considered, so an empty filter gives an empty list. Parameters are attached
        /// only by notifications that also implement the parameter provider interface; the others
        /// get null. The result is built into a list, so ShouldBeDisplayed runs once per candidate
        /// per call.
        /// </summary>
        public IEnumerable<ConnectDetectStatus> GetNotifications(IInstrumentData instrumentData, ReadOnlySideable<IInstrumentData> selection, IEnumerable<IInstrumentData> detectedInstruments, IEnumerable<string> filter, ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            if (!instrumentData.SelectedSide.HasValue)
            {
                throw new InvalidOperationException("Cannot get notifications for an instrument that is not selected.");
            }

            return OrderAndArrange(
                (instrumentData.IsRealDetectedDevice ? notificationsCollection : simulatedInstrumentsNotificationsCollection)
                .Where(notification => filter.Contains(notification.Key) && notification.ShouldBeDisplayed(instrumentData, selection, detectedInstruments, connectionConflicts))
                .Select(notification => new ConnectDetectStatus {
                    StatusKey = notification.Key, 
                    StatusType = notification.StatusType,
                    StatusParams = (notification as IOneWindowNotificationParameterProvider)?.GetParameters(instrumentData)
                }));
        }

        /// <summary>
        /// Unlike GetNotifications, this needs no selected instrument, attaches no parameters and
        /// returns a lazy, unsorted sequence. Filter and ShouldBeDisplayed are therefore evaluated
        /// again each time the caller enumerates it.
        /// </summary>
        public IEnumerable<ConnectDetectStatus> GetSidelessNotifications(ReadOnlySideable<IInstrumentData> selection, IEnumerable<IInstrumentData> detectedInstruments, IEnumerable<string> filter, ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            return sidelessNotificationsCollection
                .Where(notification => filter.Contains(notification.Key) && notification.ShouldBeDisplayed(selection, detectedInstruments, connectionConflicts))
                .Select(notification => new ConnectDetectStatus { StatusKey = notification.Key, StatusType = notification.StatusType });
        }

        /// <summary>
        /// Passing null for the detected instruments means there is no session, which rules out a
        /// wrong-side warning under both toggle rules.
        /// </summary>
        public void UpdateSmartSpeakerStatusInDetection(IInstrumentData target)
        {
            UpdateSmartSpeakerStatus(target, null, null);
        }

        public void UpdateSmartSpeakerStatusInReplacement(IInstrumentData target, IInstrumentData[] allDetectedInstruments, StrictSide[] sessionSides)
        {
            UpdateSmartSpeakerStatus(target, allDetectedInstruments, sessionSides);
        }

        /// <summary>
        /// Mutates target. When module data is null, the existing SmartSpeakerStatus is left
        /// unchanged. The Missing and Faulty states take priority and return early with a warning.
        /// Any other state falls through to the wrong-side check, which sets either a warning or
        /// null.
        /// </summary>
        private void UpdateSmartSpeakerStatus(IInstrumentData target, IInstrumentData[] allDetectedInstruments, StrictSide[] sessionSides)
        {
            if (target.IsSupported && target.SmartSpeakerType == null)
            {
                // Queried only for supported instruments, and only while no type is set yet, so an
                // existing value is never overwritten.
                target.SmartSpeakerType = variabilityModel.GetVariant(target.InstrumentKey.InstrumentId.ToHearingDeviceConfiguration(), "FVM.SupportedSsmType");
            }

            if (target.InstrumentKey.SmartSpeakerModuleData == null)
            {
                return;
            }

            switch (target.InstrumentKey.SmartSpeakerModuleData.State)
            {
                case SmartSpeakerState.Missing:
                    target.SmartSpeakerStatus = new ConnectDetectStatus {
                        StatusKey = SmartSpeakerMissingStatusKey, 
                        StatusType = ConnectDetectStatusType.Warning
                    };
                    return;
                case SmartSpeakerState.Faulty:
                    target.SmartSpeakerStatus = new ConnectDetectStatus {
                        StatusKey = SmartSpeakerFaultyStatusKey, 
                        StatusType = ConnectDetectStatusType.Warning
                    };
                    return;
            }

            // Relaxed rule: warn only in a session, when no select command can execute with false
            // and none is checked. If any command can execute, or any is checked, the status is
            // cleared to null.
            if (IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.EN2334561_SpeakerOnWrongSideWarningRelaxed))
            {
                var hasSession = allDetectedInstruments != null;
                var oppositeSideIsAvailable = target.SelectCommand.Any(x => x.CanExecute(false));
                var oppositeSideIsOnlyChecked = target.SelectCommand.All(y => y.IsChecked == false);

                target.SmartSpeakerStatus = hasSession && !oppositeSideIsAvailable && oppositeSideIsOnlyChecked
                    ? new ConnectDetectStatus
                    {
                        StatusKey = SmartSpeakerOnWrongSideStatusKey,
                        StatusType = ConnectDetectStatusType.Warning,
                        StatusParamKeys = new[] { $"String.Common.SideHeader.{target.InstrumentKey.SmartSpeakerModuleData.PhysicalSide.Flip()}" }
                    }
                    : null;
            }
            else
            {
                // Strict rule: delegates to GetWrongSideStatusKey, but only when detected
                // instruments were supplied.
                target.SmartSpeakerStatus = allDetectedInstruments != null
                    ? GetWrongSideStatusKey(target, allDetectedInstruments, sessionSides)
                    : null;
            }
        }

        /// <summary>
        /// Returns null, meaning no warning, in three cases: a select command is available or
        /// checked, the side opposite the module is not in sessionSides, or another detected
        /// instrument has that side checked while it is unavailable. sessionSides must not be null
        /// on this path. Example: the module sits on one side, the opposite side is in the session,
        /// no command is available or checked, and no other instrument holds that side. A warning
        /// naming the opposite side is returned.
        /// </summary>
        private ConnectDetectStatus GetWrongSideStatusKey(IInstrumentData instrumentData, IInstrumentData[] allDetectedInstruments, StrictSide[] sessionSides)
        {
            var isAvailableOpposite = instrumentData.SelectCommand.Any(x => x.Available || x.IsChecked);

            if (isAvailableOpposite)
            {
                return null;
            }

            var oppositeSide = instrumentData.InstrumentKey.SmartSpeakerModuleData.PhysicalSide.Flip();
            var isPreferredSideInSession = sessionSides.Contains(oppositeSide);

            if (!isPreferredSideInSession || allDetectedInstruments.Any(x => x.SelectCommand[oppositeSide].IsChecked && !x.SelectCommand[oppositeSide].Available))
            {
                return null;
            }

            return new ConnectDetectStatus
            {
                StatusKey = SmartSpeakerOnWrongSideStatusKey,
                StatusType = ConnectDetectStatusType.Warning,
                StatusParamKeys = new[] { $"String.Common.SideHeader.{oppositeSide}" }
            };
        }

        /// <summary>
        /// Sorts by the underlying value of StatusType. OrderBy is stable, so notifications of
        /// equal type keep their collection order.
        /// </summary>
        private static List<ConnectDetectStatus> OrderAndArrange(IEnumerable<ConnectDetectStatus> statuses)
        {
            return statuses.OrderBy(s => s.StatusType).ToList();
        }

        /// <summary>
        /// The toggle configuration is resolved on first use, not at construction.
        /// </summary>
        protected bool IsFeatureEnabled(FeatureName feature)
        {
            return queryFeatureTogglesConfiguration.Value.IsEnabled(feature);
        }
    }
}
