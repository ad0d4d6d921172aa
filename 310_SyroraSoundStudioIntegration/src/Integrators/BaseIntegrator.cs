using System;
using Syrora.SoundStudio.Logging;

namespace Syrora.SoundStudio.Integration.Integrators
{
    /// <summary>
    /// A base class for all integration methods.
    /// </summary>
    /// <seealso cref="IIntegrator" />
    internal abstract class BaseIntegrator : IIntegrator
    {
        private static readonly Logger<BaseIntegrator> Logger = new NLogLogger<BaseIntegrator>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseIntegrator" /> class.
        /// </summary>
        /// <param name="applicationState">State of the application.</param>
        protected BaseIntegrator(IApplicationState applicationState)
        {
            // GetType gives the concrete subclass here, so the log names the real integrator even
            // from the base constructor.
            Logger.Debug(nameof(BaseIntegrator), $"Creating a new instance of {this.GetType().FullName}...");
            this.ApplicationState = applicationState;
        }

        /// <inheritdoc />
        public event EventHandler<EventArgs> IntegrationAutomaticallyDisabled;

        /// <summary>
        /// Gets the state of the application.
        /// </summary>
        /// <value>
        /// The state of the application.
        /// </value>
        protected IApplicationState ApplicationState { get; }

        /// <inheritdoc />
        public virtual void EnableIntegration(bool applicationStart, string cultureName, Guid? sceneOrSoundId)
        {
            Logger.Debug($@"{this.GetType().Name}.{nameof(this.EnableIntegration)}");

            // The theme is loaded before the culture is changed and before playback starts; the
            // dummy passes null, which leaves the original theme in place.
            this.ApplicationState.LoadBrandTheme(this.GetBrandThemeUri());

            // A null or empty culture keeps the current language.
            if (!string.IsNullOrEmpty(cultureName))
            {
                this.ApplicationState.ChangeCulture(cultureName);
            }

            // The scene or sound is played only when an id is given and playing is available;
            // otherwise the id is ignored silently.
            if (sceneOrSoundId.HasValue && this.ApplicationState.IsPlayingAvailable)
            {
                // Start playing the scene/sound with certain GUID.
                this.ApplicationState.PlaySoundOrScene(sceneOrSoundId.Value);
            }
        }

        /// <inheritdoc />
        public virtual void ReEnableIntegration(string cultureName, Guid? sceneOrSoundId)
        {
            // A re-enable does not reload the theme, because the same integrator type is already
            // active.
            Logger.Debug($@"{this.GetType().Name}.{nameof(this.ReEnableIntegration)}");

            if (!string.IsNullOrEmpty(cultureName))
            {
                this.ApplicationState.ChangeCulture(cultureName);
            }

            if (sceneOrSoundId.HasValue && this.ApplicationState.IsPlayingAvailable)
            {
                // Start playing the scene/sound with certain GUID.
                this.ApplicationState.PlaySoundOrScene(sceneOrSoundId.Value);
            }
        }

        /// <inheritdoc />
        public virtual void DisableIntegration()
        {
            Logger.Debug($@"{this.GetType().Name}.{nameof(this.DisableIntegration)}");

            // We need to restore the original brand theme.
            this.ApplicationState.LoadBrandTheme(null);
        }

        /// <summary>
        /// Gets the brand theme URI.
        /// </summary>
        /// <returns>An URI of the brand theme the integrator wants to load.</returns>
        protected virtual Uri GetBrandThemeUri()
        {
            var integratorName = this.GetType().Name;
            // The brand comes from the class name before "Integrator", for example
            // GeniePhoenixIntegrator gives GeniePhoenix.xaml. A subclass whose name lacks
            // "Integrator" gets an index of -1 and would make Substring throw.
            var brandName = integratorName.Substring(0, integratorName.LastIndexOf("Integrator", StringComparison.InvariantCulture));

            // The pack URI points to a XAML resource dictionary inside the SoundStudio.Integration
            // assembly.
            return new Uri($"pack://application:,,,/SoundStudio.Integration;component/Resources/BrandThemes/{brandName}.xaml");
        }

        /// <summary>
        /// Raises the integration automatically disabled event.
        /// </summary>
        protected virtual void InvokeIntegrationAutomaticallyDisabled()
        {
            this.IntegrationAutomaticallyDisabled?.Invoke(this, EventArgs.Empty);
        }
    }
}
