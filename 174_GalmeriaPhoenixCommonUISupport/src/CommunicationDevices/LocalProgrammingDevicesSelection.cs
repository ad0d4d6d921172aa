/*
 * Keeps the selected local programming device in preferences and keeps it consistent with the
 * devices reported as available. When an AvailableLocalCommunicationDevicesChangedEvent arrives,
 * UpdateSelectedDevice decides whether to restore the previously saved medium, fall back to the
 * USB cable default, or pick the first available device. Every result is written through the
 * preference manager. A change to the selected-medium preference becomes a
 * SelectedLocalCommunicationDeviceChangedEvent, and speed change events update the IsHighSpeed
 * flag of the saved selection. Besides preferences, the only state is an in-memory flag recording
 * whether this instance has already handled a device-list event.
 */
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.CommonUI.Support.CommunicationDevices;

[Export(typeof(ILocalSelectedCommunicationDeviceProvider), typeof(IPhoenixModule), IsSingleton = true)]
public class LocalProgrammingDevicesSelection : Module, ILocalSelectedCommunicationDeviceProvider, ILoggable
{
    private readonly Lazy<IPreferenceManager> preferenceManager;
    private readonly Lazy<ILogging<LocalProgrammingDevicesSelection>> logging;
    /// <summary>
    /// Preference keys under the CommunicationMedium category; the selected device is stored as a
    /// whole CommunicationMediumData, the first-run marker as a bool.
    /// </summary>
    private static readonly PreferencePath SelectedMediumPath = new()
    {
        Category = nameof(CommunicationMedium),
        Element = "SelectedMedium"
    };

    private static readonly PreferencePath QuickScanFirstRunDonePath = new()
    {
        Category = nameof(CommunicationMedium),
        Element = "QuickScanFirstRunDone"
    };

    /// <summary>
    /// Fallback used when a saved wireless direct connection is no longer among the available
    /// devices.
    /// </summary>
    private static readonly CommunicationMediumData DefaultCommunicationMedium = new()
    {
        Medium = CommunicationMedium.UsbCableMediumDirectConnection,
        IsWireless = false,
        IsHighSpeed = false
    };

    /// <summary>
    /// Not persisted: false until the first device-list event is handled, so the first-run branch
    /// in UpdateSelectedDevice applies once per instance, while the quick-scan marker survives in
    /// preferences.
    /// </summary>
    private bool hasRunMediumSelectionProcedure;

    /// <summary>
    /// Initializes a new instance of the <see cref="LocalProgrammingDevicesSelection"/> class.
    /// </summary>
    /// <param name="preferenceManager">The PreferenceManager.</param>
    /// <param name="moduleSupport">The Module Support.</param>
    /// <param name="logging">The logging utility.</param>
    [ImportingConstructor]
    public LocalProgrammingDevicesSelection(Lazy<IPreferenceManager> preferenceManager, IModuleSupport moduleSupport, [Instance(IsOptional = true)] Lazy<ILogging<LocalProgrammingDevicesSelection>> logging = null)
        : base(moduleSupport)
    {
        this.preferenceManager = preferenceManager;
        this.logging = logging;
    }

    /// <summary>
    /// Null when the optional logging import was not supplied.
    /// </summary>
    public ILogging Logging => logging?.Value;

    public override void Initialize()
    {
        SubscribeToEvent<AvailableLocalCommunicationDevicesChangedEvent>(OnAvailableLocalCommunicationDevicesChangedEvent);
        SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged, EventThread.Background);
        SubscribeToEvent<CommunicationMediumSpeedChangedEvent>(CommunicationMediumSpeedChanged, EventThread.Background);
    }

    /// <summary>
    /// Read from preferences on every access, so it reflects any save made through SavePreference.
    /// </summary>
    public CommunicationMediumData LocalSelectedCommunicationDevice => preferenceManager.Value.GetPreference<CommunicationMediumData>(SelectedMediumPath);

    public void SelectCommunicationDevice(CommunicationMediumData communicationDevice)
    {
        SavePreference(SelectedMediumPath, communicationDevice);
    }

    private void OnPreferenceChanged(PreferenceChangedEvent eventArgs)
    {
        // Only the selected-medium path triggers a notification; the device is re-read from
        // preferences so subscribers get the stored value.
        if (eventArgs.Path.Equals(SelectedMediumPath))
        {
            PublishEvent(new SelectedLocalCommunicationDeviceChangedEvent
            {
                SelectedDevice = preferenceManager.Value.GetPreference<CommunicationMediumData>(SelectedMediumPath)
            });
        }
    }

    private void OnAvailableLocalCommunicationDevicesChangedEvent(AvailableLocalCommunicationDevicesChangedEvent eventArgs)
    {
        using (this.Log().CreatePerformanceSensor("EventHandler", $"{nameof(AvailableLocalCommunicationDevicesChangedEvent)}+{nameof(LocalProgrammingDevicesSelection)}"))
        {
            // The sequence is materialized once so UpdateSelectedDevice can enumerate it several
            // times.
            UpdateSelectedDevice(eventArgs.AvailableDevices.ToArray());
        }
    }

    private void UpdateSelectedDevice(CommunicationMediumData[] communicationDevices)
    {
        // Both values are captured before any save below. The restore step therefore compares
        // against the selection as it was when the event arrived, even if the wireless fallback
        // has just replaced it, and saving the quick-scan marker later does not change this run's
        // branch.
        var restoreMediumIsSelected = IsQuickScanFirstRunDone;
        var selectedDeviceInPreferences = LocalSelectedCommunicationDevice;
        var mediumRestoredFromPreferenceWasPreviouslySaved = false;
        var isFirstRun = !hasRunMediumSelectionProcedure;

        // A null saved selection never matches, because AreSameCommunicationDevices returns false
        // on null, and the inner check then leaves it alone. Only a saved wireless direct
        // connection that is missing from the list is replaced with the USB default.
        if (!communicationDevices.Any(device => CommunicationMediumDataUtils.AreSameCommunicationDevices(device, selectedDeviceInPreferences, CommunicationMediumDataUtils.ComparisonCriteria.MatchSerialNumberIfPresent)))
        {
            if (selectedDeviceInPreferences != null && selectedDeviceInPreferences.Medium == CommunicationMedium.WirelessMediumDirectConnection)
            {
                SaveSelectedDeviceIfNotNull(DefaultCommunicationMedium);
            }
        }

        //try to restore last session medium
        if (restoreMediumIsSelected)
        {
            // Matches by Medium alone, so a device with a different serial number can be restored,
            // and the available device's data is what gets saved. Example: saved USB cable with
            // available [wireless, USB cable] selects the USB cable entry.
            var restoredPreferenceMedium = communicationDevices.FirstOrDefault(device =>
                device != null && selectedDeviceInPreferences != null && device.Medium == selectedDeviceInPreferences.Medium);

            SaveSelectedDeviceIfNotNull(restoredPreferenceMedium);
            mediumRestoredFromPreferenceWasPreviouslySaved = restoredPreferenceMedium != null;
        }

        //if we cannot restore last session medium OR we are at the first run of the intervention => select the first medium
        if (!restoreMediumIsSelected || (isFirstRun && !mediumRestoredFromPreferenceWasPreviouslySaved))
        {
            // Trace: marker unset with devices [A, B] selects A and sets the marker. Marker set,
            // first run, and saved medium not present selects the first device; on later events an
            // unmatched saved medium is left as is. An empty list saves no device but still sets
            // the marker.
            SaveSelectedDeviceIfNotNull(communicationDevices.FirstOrDefault());
            SaveQuickScanDone();
        }

        // Set after both branches so only the first event is treated as the first run.
        hasRunMediumSelectionProcedure = true;
    }

    private void SaveSelectedDeviceIfNotNull(CommunicationMediumData selectedDevice)
    {
        // Keeps a missing candidate, such as FirstOrDefault on an empty list, from overwriting the
        // stored selection with null.
        if (selectedDevice != null)
        {
            SavePreference(SelectedMediumPath, selectedDevice);
        }
    }

    private bool IsQuickScanFirstRunDone => preferenceManager.Value.GetPreference<bool>(QuickScanFirstRunDonePath);

    private void SaveQuickScanDone()
    {
        SavePreference(QuickScanFirstRunDonePath, true);
    }

    private void SavePreference<T>(PreferencePath path, T value, object transactionToken = null)
    {
        preferenceManager.Value.SetPreference(path, value, transactionToken);
    }

    private void CommunicationMediumSpeedChanged(CommunicationMediumSpeedChangedEvent e)
    {
        var selectedDevice = LocalSelectedCommunicationDevice;
        if (selectedDevice is not null)
        {
            // Medium is compared with the event's MediumName through Equals; a mismatch changes
            // nothing and is only logged.
            if (selectedDevice.Medium.Equals(e.MediumName))
            {
                // The speed flag is set on the object read from preferences and written back only
                // when it actually differed, so a repeated event with the same speed does not
                // rewrite the preference.
                var changedCommunicationSpeed = selectedDevice.IsHighSpeed != e.IsHighSpeed;
                selectedDevice.IsHighSpeed = e.IsHighSpeed;
                if (changedCommunicationSpeed)
                {
                    SaveSelectedDeviceIfNotNull(selectedDevice);
                }
            }
            else
            {
                this.Log().Warn($"{nameof(CommunicationMediumSpeedChangedEvent)}: " +
                     $"current selected medium: {selectedDevice.Medium} is not the medium currently in use; " +
                     $"{e.MediumName}");
            }
        }
    }
}
