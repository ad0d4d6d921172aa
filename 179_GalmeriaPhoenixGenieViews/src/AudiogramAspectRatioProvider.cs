/*
 * Specializes the audiogram aspect-ratio base only by pointing it at the audiogram format
 * preference path from GraphPreferencePaths; the event aggregator and preference manager pass
 * straight through to the base.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.GenieViews
{
    public class AudiogramAspectRatioProvider : AudiogramAspectRatioProviderBase
    {
        protected override PreferencePath AudiogramFormatPreferencePath { get; } = GraphPreferencePaths.AudiogramFormatPreferencePath;

        public AudiogramAspectRatioProvider(Lazy<IEventAggregator> eventAggregator, Lazy<IPreferenceManager> preferenceManager) : 
                base(eventAggregator, preferenceManager)
        {
        }
    }
}
