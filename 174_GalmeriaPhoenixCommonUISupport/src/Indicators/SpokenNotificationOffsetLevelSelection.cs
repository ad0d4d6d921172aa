/*
 * Presents the spoken-notification offset level as a per-side selection list backed by the spoken
 * notification manager. It narrows the base availability check using the
 * SpokenNotificationPackages toggle and the instrument generation. Writes carry the current
 * side-coupling state, so the manager can decide whether to apply the level to both sides.
 */
using System;
using System.Collections.Generic;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    [Export(typeof(SpokenNotificationOffsetLevelSelection))]
    public class SpokenNotificationOffsetLevelSelection : SpokenNotificationSelectionBase
    {
        [ImportingConstructor]
        public SpokenNotificationOffsetLevelSelection(
            StrictSide side,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISpokenNotificationManager> spokenNotificationManager,
            Lazy<IConnectManager> connectManager,
            Lazy<IQueryFeatureTogglesConfiguration> featureTogglesConfiguration,
            Lazy<IEventAggregator> eventAggregator)
            : base(side, fittingSupport, selectionSupport, spokenNotificationManager, connectManager, featureTogglesConfiguration, eventAggregator)
        {
            Id = "SpokenNotification.SpokenNotificationLevel";
            LabelKey = "String.Indicators." + Id;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads: base available and (toggle off or
        /// (earlier than 7.2 and toggle on)). When the toggle is on, the inner condition reduces to
        /// "earlier than 7.2". So the level is offered when the toggle is off, or, when it is on,
        /// only for instruments that IsGenerationEarlierThan(7, 2) accepts.
        /// </summary>
        protected override bool IsSpokenNotificationAvailable => base.IsSpokenNotificationAvailable
                                                                 && (!FeatureTogglesConfiguration.Value.IsEnabled(FeatureName.SpokenNotificationPackages)
                                                                     || SelectionSupport.Value.Instruments[Side].IsGenerationEarlierThan(7, 2)
                                                                     && FeatureTogglesConfiguration.Value.IsEnabled(FeatureName.SpokenNotificationPackages));

        protected override IEnumerable<string> GetSupportedValues()
        {
            return SpokenNotificationManager.Value.GetSupportedOffsetLevels(Side);
        }

        protected override void SetValue(string value)
        {
            // SideCoupling is set only by Initialize(SideCouplingData). When the plain Initialize
            // was used, it is null and coupling is sent as false.
            SpokenNotificationManager.Value.SetOffsetLevel(FittingSupport.Value.SessionId, Side, value, SideCoupling?.IsSideCouplingOn ?? false);
        }

        protected override string GetSelectedValue()
        {
            return SpokenNotificationManager.Value.GetSelectedOffsetLevel(FittingSupport.Value.SessionId, Side);
        }

        [ImportingFactory]
        public delegate SpokenNotificationOffsetLevelSelection Factory(StrictSide side);
    }
}
