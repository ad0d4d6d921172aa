using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Written from its caller (179 PreferenceAwareAspectRatioProvider, the fitting graphs' default provider): the graph type
    /// (named by <typeparamref name="TGraphType"/>) picks the ratio: audiological graphs follow the user's audiogram format, IEC
    /// graphs are shown ISO when the user chose the ISO graph view and IEC otherwise, input/output graphs get the IO ratio; any other
    /// (or unknown) graph type has no fixed ratio. A change of either preference raises <see cref="AspectRatioChanged"/> between
    /// <see cref="Initialize"/> and <see cref="Uninitialize"/>.
    /// </summary>
    public abstract class PreferenceAwareAspectRatioProviderBase<TGraphType> : IAspectRatioProvider where TGraphType : struct, Enum
    {
        private readonly Lazy<IEventAggregator> eventAggregator;

        protected PreferenceAwareAspectRatioProviderBase(Lazy<IPreferenceManager> preferenceManager, Lazy<IEventAggregator> eventAggregator)
        {
            PreferenceManager = preferenceManager;
            this.eventAggregator = eventAggregator;
        }

        public event EventHandler AspectRatioChanged;

        protected Lazy<IPreferenceManager> PreferenceManager { get; }

        protected abstract PreferencePath IsoGraphViewPreferencePath { get; }

        protected abstract PreferencePath AudiogramFormatPreferencePath { get; }

        protected abstract HashSet<TGraphType> AudiologicalGraphTypes { get; }

        protected abstract HashSet<TGraphType> IECGraphTypes { get; }

        protected abstract HashSet<TGraphType> IOGraphTypes { get; }

        public virtual string AspectRatio(AxisType horizontalAxisType, string graphTypeString)
        {
            if (!Enum.TryParse(graphTypeString, out TGraphType graphType))
            {
                return GraphAspectRatio.None.ToString();
            }

            if (AudiologicalGraphTypes.Contains(graphType))
            {
                return PreferenceManager.Value.GetPreference<GraphAspectRatio>(AudiogramFormatPreferencePath).ToString();
            }

            if (IECGraphTypes.Contains(graphType))
            {
                return (PreferenceManager.Value.GetPreference<bool>(IsoGraphViewPreferencePath) ? GraphAspectRatio.ISO : GraphAspectRatio.IEC).ToString();
            }

            return (IOGraphTypes.Contains(graphType) ? GraphAspectRatio.IO : GraphAspectRatio.None).ToString();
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
            if (AudiogramFormatPreferencePath.Equals(e.Path) || IsoGraphViewPreferencePath.Equals(e.Path))
            {
                AspectRatioChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
