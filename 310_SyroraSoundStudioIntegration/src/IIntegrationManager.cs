using Syrora.SoundStudio.Integration.Integrators;
using System;

namespace Syrora.SoundStudio.Integration
{
    public interface IIntegrationManager
    {
        /// <summary>
        /// Raised when Integrate switches to another integrator.
        /// </summary>
        event EventHandler IntegrationModeChanged;

        /// <summary>
        /// Gets the currently selected Integrator
        /// </summary>
        IIntegrator CurrentIntegrator { get; }

        /// <summary>
        /// Starts to integrate Sound Studio and fit kit in a given mode.
        /// </summary>
        /// <param name="applicationStart">
        /// True if either the whole application just has been started
        /// False if only an integrator has been changed. 
        /// </param>
        /// <param name="integrationMode">
        /// The name of the integrator
        /// </param>
        /// <param name="cultureName">
        /// The name of the culture specified in commandline (null if nothing specified)
        /// </param>
        /// <param name="sceneOrSoundId">
        /// Optional ID of sound or scene to open at startup (default = null). This only work inside Sound Studio application, not inside plugin usage. To do this see SoundStudioUiManager.OpenSceneOrSoundById()
        /// </param>
        void Integrate(bool applicationStart, string integrationMode, string cultureName, Guid? sceneOrSoundId);
        
        /// <summary>
        /// Pairs with Integrate; call it before switching integrators or on shutdown so the current
        /// integrator can release its connection.
        /// </summary>
        void FinalizeIntegration();
    }
}
