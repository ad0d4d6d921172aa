/*
 * Builds a graph header from the technical setting currently chosen for one side of a session. It
 * uses the setting's mode name to pick a localized header, and returns null when the side has no
 * instrument or no setting. Technical-setting change events, added on top of the base
 * subscription, raise the header-update event.
 */
using System;
using System.Globalization;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    [Export(typeof(TechnicalSettingGraphHeaderProvider), IsSingleton = false)]
    public class TechnicalSettingGraphHeaderProvider : GraphHeaderProviderBase
    {
        private readonly Lazy<ITechnicalSettingsManager> technicalSettingsManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;

        /// <summary>
        /// The key is filled before localization. For example, a mode name "Foo" gives
        /// "String.TechnicalMeasurements.TechnicalMode.Foo.GraphHeader", which is then looked up as
        /// a localized string.
        /// </summary>
        private readonly string graphHeaderFormat = "String.TechnicalMeasurements.TechnicalMode.{0}.GraphHeader";

        [ImportingConstructor]
        public TechnicalSettingGraphHeaderProvider(Lazy<IEventAggregator> eventAggregator,
            Lazy<ITechnicalSettingsManager> technicalSettingsManager,
            Lazy<ISelectionSupport> selectionSupport) : base(eventAggregator)
        {
            this.technicalSettingsManager = technicalSettingsManager;
            this.selectionSupport = selectionSupport;
        }

        [ImportingFactory]
        public delegate TechnicalSettingGraphHeaderProvider Factory();

        public override void Initialize()
        {
            base.Initialize();

            EventAggregator.Subscribe<TechnicalSettingChangedEvent>(OnTechnicalSettingChanged);
        }

        public override void Uninitialize()
        {
            base.Uninitialize();

            EventAggregator.Unsubscribe<TechnicalSettingChangedEvent>(OnTechnicalSettingChanged);
        }

        public override string GetHeader(string sessionId, StrictSide side)
        {
            string headerValue = null;

            if (selectionSupport.Value.HasInstrument(side))
            {
                var setting = technicalSettingsManager.Value.GetSetting(sessionId, side);
                // An empty setting leaves the header null rather than formatting a key with no
                // mode.
                if (setting.HasValue)
                {
                    headerValue =
                        string.Format(CultureInfo.InvariantCulture, graphHeaderFormat, setting.Value.ToModeName()).GetString();
                }
            }

            return headerValue;
        }

        private void OnTechnicalSettingChanged(TechnicalSettingChangedEvent e)
        {
            RaiseHeaderUpdateSuggestedEvent();
        }
    }
}
