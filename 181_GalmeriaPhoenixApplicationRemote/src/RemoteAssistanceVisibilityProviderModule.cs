/*
 * Decides whether Remote Assistance is visible by combining three conditions: the enabled
 * preference, whether the current organizer step allows it, and whether the manager reports the
 * feature as available. Initialize reads the starting preference and step, and after that
 * preference-change and navigation-change events keep those two cached values current. Each update
 * recomputes IsVisible. A change in the result publishes RemoteAssistanceVisibilityChangedEvent,
 * but availability is only read at those moments, so a change in it alone triggers nothing here.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance;

using System;
using ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using VisibilityProvider;

[Export(typeof(IRemoteAssistanceVisibilityProvider), typeof(IPhoenixModule), IsSingleton = true)]
public class RemoteAssistanceVisibilityProviderModule : Module, IRemoteAssistanceVisibilityProvider
{
    private readonly Lazy<IPreferenceManager> preferenceManager;
    private readonly Lazy<INavigationControl> navigationControl;
    private readonly Lazy<IOrganizerStepBasedRemoteAssistanceVisibilityProvider> stepBasedVisibilityProvider;
    private readonly Lazy<IRemoteAssistanceManager> remoteAssistanceManager;
    /// <summary>
    /// Cached inputs for UpdateVisibility, refreshed by the event handlers.
    /// isRemoteAssistanceAvailable holds the last computed result and starts as false.
    /// </summary>
    private bool remoteAssistanceSettingEnabled;
    private string organizerStep;
    private bool isRemoteAssistanceAvailable;

    [ImportingConstructor]
    public RemoteAssistanceVisibilityProviderModule(
        Lazy<IPreferenceManager> preferenceManager,
        Lazy<INavigationControl> navigationControl,
        Lazy<IOrganizerStepBasedRemoteAssistanceVisibilityProvider> stepBasedVisibilityProvider,
        Lazy<IRemoteAssistanceManager> remoteAssistanceManager,
        IModuleSupport moduleSupport)
      : base(moduleSupport)
    {
        this.preferenceManager = preferenceManager;
        this.navigationControl = navigationControl;
        this.stepBasedVisibilityProvider = stepBasedVisibilityProvider;
        this.remoteAssistanceManager = remoteAssistanceManager;
    }

    private void OnPreferenceChanged(PreferenceChangedEvent e)
    {
        // Changes to any other preference path are ignored. The new value is read back from the
        // preference manager rather than taken from the event.
        if (e.Path.Equals(RemoteAssistanceConstants.FullPathIsRemoteAssistanceEnabled))
        {
            this.remoteAssistanceSettingEnabled = this.preferenceManager.Value.GetPreference<bool>(e.Path);
            this.UpdateVisibility();
        }
    }

    public override void Initialize()
    {
        // Subscribing before reading the initial step and preference means that a change published
        // after those reads still triggers an update.
        this.SubscribeToEvent<PreferenceChangedEvent>(this.OnPreferenceChanged);
        this.SubscribeToEvent<NavigationChangedEvent>(this.OnNavigationChanged);

        this.organizerStep = this.navigationControl.Value.OrganizerStep;
        this.remoteAssistanceSettingEnabled =
          this.preferenceManager.Value.GetPreference<bool>(RemoteAssistanceConstants.FullPathIsRemoteAssistanceEnabled);

        this.UpdateVisibility();
    }

    private void OnNavigationChanged(NavigationChangedEvent e)
    {
        this.organizerStep = e.OrganizerStep;
        this.UpdateVisibility();
    }

    /// <value>
    /// Whether the Remote Assitance feature is visible or not from the UI perspective.
    /// </value>
    public bool IsVisible
    {
        get => this.isRemoteAssistanceAvailable;

        // The event is published only when the value actually changes. For example, if the first
        // update computes false, no event is sent, because the field already starts as false.
        private set
        {
            if (this.isRemoteAssistanceAvailable != value)
            {
                this.isRemoteAssistanceAvailable = value;

                // Notify the Duet UI that the visibility has changed.
                // The notification is necessary because of the business logic attached through an event handler.
                this.PublishEvent(new RemoteAssistanceVisibilityChangedEvent { IsVisible = value });
            }
        }
    }

    /// <summary>
    /// The &amp;&amp; operators short-circuit. If the setting is off, the step provider and the
    /// manager are never consulted, and their Lazy instances are not created. Example: setting on,
    /// step visible, manager unavailable gives false.
    /// </summary>
    protected void UpdateVisibility()
      => this.IsVisible = this.remoteAssistanceSettingEnabled
        && this.stepBasedVisibilityProvider.Value.IsVisible(this.organizerStep)
        && this.remoteAssistanceManager.Value.IsRemoteAssistanceAvailable();
}
