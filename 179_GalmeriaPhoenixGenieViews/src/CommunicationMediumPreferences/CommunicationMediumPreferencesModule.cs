/*
 * Registers the communication medium preferences view in the preference panel region and passes a
 * one-time detection request to its view model. An event received on the UI thread sets a flag.
 * The next view model the factory configures reads that flag, and the flag is then cleared, so
 * only that view model is told to start detection.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.CommunicationDeviceFirmwareUpgrade;

namespace Galmeria.Phoenix.GenieViews.CommunicationMediumPreferences;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class CommunicationMediumPreferencesModule : CommonUI.Module
{
    private bool startDetectionOnInit;

    [ImportingConstructor]
    public CommunicationMediumPreferencesModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
    }

    private void Configure(CommunicationMediumPreferencesViewModel vm, bool startDetection)
    {
        vm.SetDetectionOnInit(startDetection);
        // Cleared so later view models start without detection unless another event arrives.
        startDetectionOnInit = false;
    }

    private void OnStartCommunicationDeviceDetectionOnInit(StartCommunicationDeviceDetectionOnInitEvent e)
    {
        startDetectionOnInit = true; 
    }

    public override void Initialize()
    {
        // The lambda reads the field when each view model is configured, not at registration, so
        // an event that arrives before then still takes effect.
        RegisterViewFactory<CommunicationMediumPreferencesView, CommunicationMediumPreferencesViewModel>(
            "CommunicationMediumPreferencesView", "PreferencePanelRegion",
            vm => Configure(vm, startDetectionOnInit));

        SubscribeToEvent<StartCommunicationDeviceDetectionOnInitEvent>(OnStartCommunicationDeviceDetectionOnInit,
            EventThread.UIThread);
    }
}
