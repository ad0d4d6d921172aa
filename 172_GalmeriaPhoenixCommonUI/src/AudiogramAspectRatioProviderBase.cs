using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Written from its callers (179 AudiogramAspectRatioProvider and FloatingFittingGraphAspectRatioProvider, 174's audiogram
    /// graph sides and audiogram selector): the ratio of an audiogram is the audiogram format the user chose (the GraphAspectRatio
    /// preference at <see cref="AudiogramFormatPreferencePath"/>); a change of that preference raises <see cref="AspectRatioChanged"/>
    /// between <see cref="Initialize"/> and <see cref="Uninitialize"/>.
    /// </summary>
    public abstract class AudiogramAspectRatioProviderBase : IAspectRatioProvider
    {
        private readonly Lazy<IEventAggregator> eventAggregator;

        protected AudiogramAspectRatioProviderBase(Lazy<IEventAggregator> eventAggregator, Lazy<IPreferenceManager> preferenceManager)
        {
            this.eventAggregator = eventAggregator;
            PreferenceManager = preferenceManager;
        }

        public event EventHandler AspectRatioChanged;

        protected Lazy<IPreferenceManager> PreferenceManager { get; }

        protected abstract PreferencePath AudiogramFormatPreferencePath { get; }

        public virtual string AspectRatio(AxisType horizontalAxisType, string graphTypeString)
        {
            return PreferenceManager.Value.GetPreference<GraphAspectRatio>(AudiogramFormatPreferencePath).ToString();
        }

        public void Initialize()
        {
            eventAggregator.Value.Subscribe<PreferenceChangedEvent>(OnPreferenceChanged);
        }

        public void Uninitialize()
        {
            eventAggregator.Value.Unsubscribe<PreferenceChangedEvent>(OnPreferenceChanged);
        }

        private void OnPreferenceChanged(PreferenceChangedEvent e)
        {
            if (AudiogramFormatPreferencePath.Equals(e.Path))
            {
                AspectRatioChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
