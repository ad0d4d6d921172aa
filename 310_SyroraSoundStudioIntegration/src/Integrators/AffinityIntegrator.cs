using System;
using Syrora.SoundStudio.AffinityIntegration;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Integration.Integrators
{
    /// <summary>
    /// An integrator class for the Affinity mode.
    /// </summary>
    /// <seealso cref="BaseIntegrator" />
    [Component(Lifecycle.Transient, Ownership.Internal)]
    internal class AffinityIntegrator : BaseIntegrator, IAffinityIntegrator
    {
        private const int ExitCodeSuccess = 0;

        private const int ExitCodeFail = 1;

        private static readonly Logger<AffinityIntegrator> Logger = new NLogLogger<AffinityIntegrator>();

        private readonly IAffinityModeManager affinityModeManager;

        /// <summary>
        /// This flag is set only on application start, and it decides whether a later failure or
        /// end of Affinity mode may close the application.
        /// </summary>
        private bool wasInitallyOpenedInTheAffinityMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="AffinityIntegrator" /> class.
        /// </summary>
        /// <param name="applicationState">State of the application.</param>
        /// <param name="affinityModeManager">The affinity mode manager.</param>
        public AffinityIntegrator(IApplicationState applicationState, IAffinityModeManager affinityModeManager) : base(applicationState)
        {
            this.affinityModeManager = affinityModeManager;
        }

        /// <inheritdoc />
        public override void EnableIntegration(bool applicationStart, string cultureName, Guid? sceneOrSoundId)
        {
            if (applicationStart)
            {
                Logger.Debug(nameof(this.EnableIntegration), "Handling application start...");
                // Setting the flag before the base call keeps it in place even if enabling
                // Affinity mode fails below.
                this.wasInitallyOpenedInTheAffinityMode = true;
            }

            base.EnableIntegration(applicationStart, cultureName, sceneOrSoundId);

            // The handler is subscribed only when this integrator opened the mode itself; a mode
            // that was already enabled is left unobserved.
            if (!this.affinityModeManager.IsAffinityModeEnabled)
            {
                // Affinity mode was not enabled before (because we started in some other mode, for example).
                // If we sucessfully open the Affinity mode, act normally.
                // If, after that, it gets closed, act as Sound Studio would otherwise act.
                // If we fail at opening Affinity mode, act as Sound Studio would otherwise act.

                if (!this.affinityModeManager.EnableAffinityMode())
                {
                    // Most likely we are running on a computer where Affinity is not installed nor available.
                    // We need to inform my parent that we failed to enable the Affinity mode and that is
                    // should disable my integration.

                    // We need to close the application since we were not enabled from the beginning as we failed to
                    // enable the Affinity mode in the first place - this works only automatically
                    // if application was not started in some other mode.

                    // Disable my integration, so we don't interfere with the application being closed.
                    base.DisableIntegration();

                    // Inform my parent that I am no longer.
                    this.InvokeIntegrationAutomaticallyDisabled();

                    // Close the application.
                    this.CloseTheApplication(true);
                    // Returning here skips opening a new scene after the application has been
                    // asked to close.
                    return;
                }

                // We have succesfully opened the Affinity mode.
                this.affinityModeManager.AffinityModeDisabled += this.OnAffinityModeAutomaticallyDisabled;
            }

            // A new scene is opened only on start-up when none is open, so a scene the user
            // already opened is kept.
            if (applicationStart && !this.ApplicationState.IsAnySceneOpened)
            {
                // On application start the Affinity integration needs a scene open, so a new scene is opened.
                this.ApplicationState.OpenNewScene();
            }
        }

        /// <inheritdoc />
        public override void DisableIntegration()
        {
            Logger.Debug(nameof(this.DisableIntegration));

            // Stop listening to affinity disabling events.
            this.affinityModeManager.AffinityModeDisabled -= this.OnAffinityModeAutomaticallyDisabled;

            // Disable the Affinity mode, if still enabled.
            if (this.affinityModeManager.IsAffinityModeEnabled)
            {
                // The manager is asked to disable the mode only while it is still enabled, which
                // keeps a disable after a partner-side close from running twice.
                this.affinityModeManager.DisableAffinityMode();
            }

            base.DisableIntegration();
        }

        private void OnAffinityModeAutomaticallyDisabled(object sender, AffinityModeDisabledEventArgs e)
        {
            Logger.Debug(nameof(this.OnAffinityModeAutomaticallyDisabled));

            // The handler unsubscribes first, so a repeated disabled event cannot raise the
            // automatic disable a second time.
            this.affinityModeManager.AffinityModeDisabled -= this.OnAffinityModeAutomaticallyDisabled;

            base.DisableIntegration();

            // Inform my parent that I am no longer.
            this.InvokeIntegrationAutomaticallyDisabled();

            // The exit code comes from the event: 1 if the mode ended on an error, 0 otherwise.
            this.CloseTheApplication(e.DisabledDueToError);
        }

        private void CloseTheApplication(bool disabledDueToError)
        {
            Logger.Debug(nameof(this.CloseTheApplication));

            // If the integration is running whilst Sound Studio was not started from the Affinity then DO NOT CLOSE the application!
            if (!this.wasInitallyOpenedInTheAffinityMode)
            {
                // When the application started in another mode, it keeps running after Affinity
                // mode ends.
                return;
            }

            // If there are any unsaved changes then DO NOT CLOSE the application!
            if (this.ApplicationState.HasAnyUnsavedChanges)
            {
                // Any unsaved changes keep the application open, so no work is lost on an
                // automatic close.
                return;
            }

            Logger.Debug(nameof(this.CloseTheApplication), "Closing the application...");

            // The shutdown is marshalled to the UI dispatcher because the Affinity event may be
            // raised on another thread.
            System.Windows.Application.Current.Dispatcher.Invoke(
                () => { System.Windows.Application.Current.Shutdown(disabledDueToError ? ExitCodeFail : ExitCodeSuccess); });
        }

        /// <summary>
        /// A factory method used to create instances of this integrator class. Needed since it have no parameterless
        /// constructor and must be resolved by DI container.
        /// </summary>
        public delegate AffinityIntegrator Factory();
    }
}
