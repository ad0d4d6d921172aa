/*
 * Registers the audiogram selector view so that every view model it creates is configured with one
 * shared aspect-ratio provider and with the curve kind that a subclass names through
 * SupportedCurve.
 */
namespace Galmeria.Phoenix.GenieViews.AudiogramSelector
{
    using System;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Preferences;
    using Galmeria.Phoenix.CommonUI.Support.AudiogramSelector;
    using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;

    public abstract class AudiogramSelectorModule : Module
    {
        private readonly Lazy<Application.ApplicationCore.IEventAggregator> eventAggregator;
        private readonly Lazy<IPreferenceManager> preferenceManager;

        public AudiogramSelectorModule(Lazy<IPreferenceManager> preferenceManager, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.eventAggregator = moduleSupport.EventAggregator;
            this.preferenceManager = preferenceManager;
        }

        public override void Initialize()
        {
            // The provider is built once per Initialize call and captured by the factory lambda,
            // so every view model created from this registration shares that one instance.
            var aspectRatioProvider = CreateAudiogramAspectRatioProvider();

            this.RegisterViewFactory<AudiogramSelectorView, AudiogramSelectorViewModel>(
                nameof(AudiogramSelectorView),
                "ReusablePartRegion",
                (AudiogramSelectorViewModel viewModel) => viewModel.ConfigureViewModel(aspectRatioProvider, SupportedCurve));
        }

        /// <summary>
        /// This is read inside the factory lambda, so it is evaluated each time a view model is
        /// configured, not once at registration.
        /// </summary>
        protected abstract AudiogramType SupportedCurve { get; }

        private AudiogramAspectRatioProvider CreateAudiogramAspectRatioProvider()
        {
            return new AudiogramAspectRatioProvider(eventAggregator, preferenceManager);
        }
    }
}
