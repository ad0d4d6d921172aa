/*
 * Supplies the Genie-specific settings for one side of an in-situ audiogram graph, on top of a
 * shared base that receives the side, audiometry source, sound level safety limit, an aspect ratio
 * provider and configuration support. Frequencies, marker visibility, scale line step and tooltips
 * each come from a separate service: graph config, audiogram preferences, or a data provider made
 * once in the constructor. Instances are built through the Factory delegate, where the container
 * fills in the services and the caller passes only side, source and limit.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.InSituAudiometry
{
    [Export(typeof(InSituAudiogramGenieGraphSideData))]
    public class InSituAudiogramGenieGraphSideData : InSituAudiogramGraphSideBase
    {
        private readonly Lazy<IAudiogramPreferenceSupport> audiogramPreferenceSupport;
        private readonly Lazy<IAudiogramGraphConfig> audiogramGraphConfig;

        private readonly IAudiogramDataProvider audiogramDataProvider;

        [ImportingConstructor]
        public InSituAudiogramGenieGraphSideData(
            StrictSide strictSide,
            AudiometrySource audiometrySource,
            double soundLevelSafetyLimit,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IAudiogramGraphConfig> audiogramGraphConfig,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport,
            Lazy<IAudiogramPreferenceSupport> audiogramPreferenceSupport,
            AudiogramDataProvider.Factory audiogramDataProviderFactory) :
            base(strictSide, audiometrySource, soundLevelSafetyLimit,
                new AudiogramAspectRatioProvider(eventAggregator, preferenceManager), configurationManagerSupport.Value)
        {
            this.audiogramPreferenceSupport = audiogramPreferenceSupport;
            this.audiogramGraphConfig = audiogramGraphConfig;
            // Created once per instance, so every tooltip lookup queries this same provider.
            audiogramDataProvider = audiogramDataProviderFactory();
        }

        [ImportingFactory]
        public delegate InSituAudiogramGenieGraphSideData Factory(StrictSide strictSide, AudiometrySource audiometrySource,
            double soundLevelSafetyLimit);

        protected override double[] GetAudiologicalFrequencies()
        {
            // ToArray builds a fresh array on each call, so the base may change it without
            // touching the shared constants.
            return AudiologicalConstants.Frequencies.ToArray();
        }

        protected override bool IsMarkerDisplayed(AudiogramType type)
        {
            return audiogramGraphConfig.Value.DisplayAudiogramPoints(type);
        }

        protected override double AudiogramScaleLineStep => audiogramPreferenceSupport.Value.GetAudiogramScaleLines();

        protected override Func<System.Windows.Point, string, string> GetAudiogramToolTip(string curveType)
        {
            return ToolTipResolver.ResolveAudiogramToolTip(curveType, audiogramDataProvider.IsBCAudiogramUsed());
        }
    }
}
