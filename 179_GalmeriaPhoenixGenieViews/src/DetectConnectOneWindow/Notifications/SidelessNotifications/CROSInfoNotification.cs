/*
 * Offers a CROS help message when exactly one instrument is detected and its detect info
 * qualifies. The instrument must be complete rather than partial, have a key, be supported by the
 * platform configuration for both instrument and product model, and be reported as CROS-capable by
 * the CROS support service. Remote assistance must be off and the demo counter must not be over
 * its limit. The feature toggle service only chooses which of two resource keys is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.DemoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Notifications.SidelessNotifications;

[Export(typeof(IOneWindowSidelessNotification))]
public class CROSInfoNotification : OneWindowSidelessNotificationBase
    {
        /// <summary>
        /// Each service is Lazy, so it is created only when Key or ShouldBeDisplayed first reads
        /// its Value.
        /// </summary>
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggles;
        private readonly Lazy<ICROSSupport> crosSupport;
        private readonly Lazy<IDemoFlexSupport> demoFlexSupport;

        /// <inheritdoc />
        public override string Key =>
            IsFeatureEnabled(FeatureName.AdjustPopUps) ?
                "String.Zentatra.ConnectDetect.DetectionStep.Message.CrosHelp" :
                "String.ConnectDetect.DetectionStep.Message.CrosHelp";

        /// <inheritdoc />
        public override ConnectDetectStatusType StatusType => ConnectDetectStatusType.Information;

        [ImportingConstructor]
        public CROSInfoNotification(Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<ICROSSupport> crosSupport,
            Lazy<IDemoFlexSupport> demoFlexSupport,
            Lazy<IQueryFeatureTogglesConfiguration> featureToggles)
            : base(instrumentSelectionSupport, remoteAssistanceStatus)
        {
            this.crosSupport = crosSupport;
            this.demoFlexSupport = demoFlexSupport;
            this.featureToggles = featureToggles;
        }

        /// <inheritdoc />
        public override bool ShouldBeDisplayed(ReadOnlySideable<IInstrumentData> oneWindowSelection, IEnumerable<IInstrumentData> detectedInstruments, ReadOnlySideable<ConnectConflictType[]> connectionConflicts)
        {
            // Reuses the sequence when it is already an array, otherwise materialises it once so
            // the length check and Single below do not enumerate it twice.
            var arrayOfInstrumentData = detectedInstruments as IInstrumentData[] ?? detectedInstruments.ToArray();
            // No detection or a binaural pair of detections suppresses the message; only a single
            // detected instrument can pass.
            if (arrayOfInstrumentData.Length != 1)
            {
                return false;
            }

            var detectInfo = arrayOfInstrumentData.Single().DetectInfo;
            // Checked against the fitted side reported by the detect info; a true result hides the
            // message even when every other condition holds.
            var demoLimitExceeded = demoFlexSupport.Value.HasDemoCounterExceededMaxLimitSingleSide(detectInfo, detectInfo?.FittedSide);
            // The conditions short-circuit in order, so the CROS support lookup runs only after
            // the key is known to be non-null and both platform-support flags are true.
            return detectInfo != null &&
                   !detectInfo.IsPartialPhoenixInstrument &&
                   detectInfo.InstrumentKey != null &&
                   detectInfo.InstrumentSupportedByPlatformConfiguration &&
                   detectInfo.ProductModelSupportedByPlatformConfiguration &&
                   crosSupport.Value.InstrumentSupportsCROS(detectInfo.InstrumentKey) &&
                   !IsRemoteAssistanceOn() &&
                   !demoLimitExceeded;
        }

        /// <summary>
        /// Reads the toggle on every call; Key uses it to pick the AdjustPopUps variant of the
        /// resource string.
        /// </summary>
        protected bool IsFeatureEnabled(FeatureName feature)
        {
            return featureToggles.Value.IsEnabled(feature);
        }
    }
