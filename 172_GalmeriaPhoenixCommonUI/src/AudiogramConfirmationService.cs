/*
 * Asks the user, through the shared confirmation service, whether to use the latest audiogram.
 * When the ShowNewAudiogramConfirmation toggle is off, it returns true without asking.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.CommonUI
{
    [Export(new[] { typeof(IAudiogramConfirmationService) }, IsSingleton = true)]
    class AudiogramConfirmationService : IAudiogramConfirmationService
    {
        private readonly IConfirmationService confirmationService;
        private readonly IQueryFeatureTogglesConfiguration featureTogglesConfiguration;

        [ImportingConstructor] 
        public AudiogramConfirmationService(IConfirmationService confirmationService, IQueryFeatureTogglesConfiguration featureTogglesConfiguration)
        {
            this.confirmationService = confirmationService;
            this.featureTogglesConfiguration = featureTogglesConfiguration;
        }

        public bool ConfirmUseLatestAudiogram()
        {
            if(!featureTogglesConfiguration.IsEnabled(FeatureName.ShowNewAudiogramConfirmation))
            {
                return true;
            }
            // This starts false, so if neither command has run by the time RequestConfirmation
            // returns, the answer is to keep the current audiogram.
            bool useLatest = false;

            var commands = new Dictionary<string, Action>
            {
                {"UseLatest", () => useLatest = true },
                {"KeepCurrent", () => useLatest = false }
            };

            // The two keys name the dialog's commands, and each lambda sets the captured local,
            // which is read right after this call returns.
            confirmationService.RequestConfirmation("NewAudiogramView", commands, true);

            return useLatest;
        }
    }
}
