using System;

namespace Syrora.SoundStudio.Integration.Integrators
{
    /// <summary>
    /// The way the program works together with the fitting program that started it.
    /// </summary>
    public interface IIntegrator
    {
        event EventHandler<EventArgs> IntegrationAutomaticallyDisabled;

        void EnableIntegration(bool applicationStart, string cultureName, Guid? sceneOrSoundId);

        void ReEnableIntegration(string cultureName, Guid? sceneOrSoundId);

        void DisableIntegration();
    }
}
