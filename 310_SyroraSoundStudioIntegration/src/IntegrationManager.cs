using System;
using Syrora.SoundStudio.Integration.Integrators;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Integration
{
    /// <inheritdoc cref="IIntegrationManager"/>
    [Component(Lifecycle.Singleton, Ownership.Internal)]
    internal sealed class IntegrationManager : IIntegrationManager
    {
        private static readonly Logger<IntegrationManager> Logger = new NLogLogger<IntegrationManager>();

        private readonly IntegratorFactory integratorFactory;

        private BaseIntegrator currentlyEnabledIntegrator;

        /// <summary>
        /// Initializes a new instance of the <see cref="IntegrationManager"/> class.
        /// </summary>
        /// <param name="integratorFactory">The integrator factory.</param>
        public IntegrationManager(IntegratorFactory integratorFactory)
        {
            Logger.Debug($"{nameof(IntegrationManager)} constructor");

            this.integratorFactory = integratorFactory;
        }

        /// <inheritdoc cref="IIntegrationManager"/>
        public event EventHandler IntegrationModeChanged;

        IIntegrator IIntegrationManager.CurrentIntegrator => CurrentIntegrator;

        /// <summary>
        /// Gets the current integrator.
        /// </summary>
        private BaseIntegrator CurrentIntegrator
        {
            get
            {
                // Since we must start as a dummy integrator without any enabled integration, we must get it before Sound Studio has run.
                return this.currentlyEnabledIntegrator ??
                    (this.currentlyEnabledIntegrator = this.GetDummyIntegrator());
            }
            set => this.currentlyEnabledIntegrator = value;
        }

        /// <inheritdoc/>
        public void Integrate(bool applicationStart, string integrationMode, string cultureName, Guid? sceneOrSoundId)
        {
            Logger.Debug(nameof(this.Integrate), $"params: {nameof(applicationStart)} - {applicationStart}, {nameof(integrationMode)} - '{integrationMode}'");

            var newIntegrator = this.integratorFactory.CreateIntegrator(integrationMode);

            // Types are compared exactly, so requesting the mode already active keeps the same
            // instance and only reapplies culture and scene, without a theme reload or a
            // mode-changed event.
            if (this.CurrentIntegrator.GetType() == newIntegrator.GetType())
            {
                // Same integration as previously enabled so simply re-enable the integration.
                this.CurrentIntegrator.ReEnableIntegration(cultureName, sceneOrSoundId);
            }
            else
            {
                // Integration changed completely.

                // Check if we are trying to switch from one legacy Genie integration to another one and disallow that.
                if (this.CurrentIntegrator is ILegacyGenieInterfaceIntegrator && newIntegrator is ILegacyGenieInterfaceIntegrator)
                {
                    // Both legacy integrators would share the one static socket wrapper, so
                    // switching between two of them is refused before the current one is disabled.
                    string message = "Trying to switch from one integration mode supporting the Legacy Genie Interface to another one supporting it. This is not supported.";
                    Logger.Debug(nameof(this.Integrate), message);
                    throw new NotSupportedException(message);
                }

                // The old integrator is disabled before the new one is enabled, so its brand theme
                // is reset and its connections are closed first.
                this.CurrentIntegrator.DisableIntegration();

                // The handler is moved from the old instance to the new one, so a late automatic
                // disable from the old integrator cannot replace the current one.
                this.CurrentIntegrator.IntegrationAutomaticallyDisabled -= this.OnIntegrationAutomaticallyDisabled;
                this.CurrentIntegrator = newIntegrator;
                this.CurrentIntegrator.IntegrationAutomaticallyDisabled += this.OnIntegrationAutomaticallyDisabled;

                // Force a re-enable if starting the application.
                this.CurrentIntegrator.EnableIntegration(applicationStart, cultureName, sceneOrSoundId);

                // Raised only when the integrator type actually changes, never on a re-enable of
                // the same mode.
                this.IntegrationModeChanged?.Invoke(this, new EventArgs());
            }
        }

        /// <inheritdoc/>
        public void FinalizeIntegration()
        {
            Logger.Debug(nameof(this.FinalizeIntegration));
            // Returning early keeps a dummy from being disabled, which would reload the default
            // theme for nothing.
            if (this.CurrentIntegrator is DummyIntegrator)
            {
                return; // Already dummy...
            }

            this.CurrentIntegrator.DisableIntegration();
            // The dummy returned here is not enabled and has no handler attached; the next call to
            // Integrate attaches one.
            this.CurrentIntegrator = this.GetDummyIntegrator();
        }

        /// <summary>
        /// Raises the integration automatically disabled event.
        /// </summary>
        private void OnIntegrationAutomaticallyDisabled(object sender, EventArgs e)
        {
            // Switch to a dummy integration.
            this.CurrentIntegrator = this.GetDummyIntegrator();
        }

        /// <summary>
        /// A null mode always falls through to the dummy branch of the factory.
        /// </summary>
        private BaseIntegrator GetDummyIntegrator()
        {
            // The dummy is created through the factory rather than directly, so it gets its
            // application state from the container.
            return this.integratorFactory.CreateIntegrator(null);
        }
    }
}
