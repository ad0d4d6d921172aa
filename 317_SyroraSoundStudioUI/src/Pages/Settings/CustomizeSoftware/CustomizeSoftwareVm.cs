/*
 * Backs the software settings tab: listener orientation, UI and content culture, measurement
 * units, default import path and scene autoplay. Each property reads from and writes straight into
 * hcpSettings.HcpData and raises its own change notification. OnOpen opens the nested audio device
 * selector, listens to the culture manager and reapplies the stored values. OnClose undoes the
 * subscriptions, logs the final values and saves both settings managers. The reset command asks
 * for confirmation, writes default values, reapplies them and pushes the cultures back to the
 * culture manager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Controls;
using Syrora.SoundStudio.UI.Infrastructure.EnumDescriptions;
using Syrora.SoundStudio.UI.Logic;
using Syrora.SoundStudio.UI.Pages.Settings.Calibration;
using Syrora.SoundStudio.UI.Services;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Pages.Settings.CustomizeSoftware
{
    [Component]
    public sealed class CustomizeSoftwareVm : SettingsTabVm
    {
        /// <summary>
        /// The query is deferred with no ToArray, so every enumeration of this shared static
        /// creates fresh selector objects, one per MeasurementUnits value.
        /// </summary>
        public static readonly IEnumerable<MeasurementUnitSelector> AvailableMeasurementUnits = Enum.GetValues(typeof(MeasurementUnits))
                                                                                                    .Cast<MeasurementUnits>()
                                                                                                    .Select(mu => new MeasurementUnitSelector(mu));
        private static readonly Logger<CustomizeSoftwareVm> Logger = new NLogLogger<CustomizeSoftwareVm>();
        private readonly IHcpSettingsManager hcpSettings;
        private readonly IAudioSettingsManager audioSettings;
        private readonly ICultureInfoProvider cultureProvider;
        private readonly ICurrentCultureManager currentCultureManager;
        private readonly IUserTrackingInfo userInfo;
        private readonly IMessageDialogService messageDialogService;
        private GridLength headerColumnWidth;

        public CustomizeSoftwareVm(
            IHcpSettingsManager hcpSettings,
            IAudioSettingsManager audioSettings,
            ICultureInfoProvider cultureProvider,
            ICurrentCultureManager currentCultureManager,
            AudioDeviceSelectorVm audioDeviceSelector,
            IUserTrackingInfo userInfo,
            IMessageDialogService messageDialogService)
        {
            this.hcpSettings = hcpSettings;
            this.audioSettings = audioSettings;
            this.cultureProvider = cultureProvider;
            this.currentCultureManager = currentCultureManager;
            this.userInfo = userInfo;
            this.messageDialogService = messageDialogService;
            AudioDeviceSelector = audioDeviceSelector;
            ResetCommand = new RelayCommand(OnResetCommand);
            FaceUpButtonVm = new IconChoiceButtonVm(null, Symbol.Face, SettingsResources.Current.CustomizeSoftwareViewOrientationFaceUpTitle, SettingsResources.Current.CustomizeSoftwareViewOrientationFaceUpDescription, false, true);
            FaceDownButtonVm = new IconChoiceButtonVm(null, Symbol.Face, SettingsResources.Current.CustomizeSoftwareViewOrientationFaceDownTitle, SettingsResources.Current.CustomizeSoftwareViewOrientationFaceDownDescription, false, false);
            // Installed content cultures are captured once here, while UICultures below queries
            // the provider on every access.
            ContentCultures = cultureProvider.GetInstalledContentCultures().Select(c => new ContentCultureInfo(c)).ToArray();
        }

        public ICommand ResetCommand { get; }

        public IconChoiceButtonVm FaceUpButtonVm { get; }

        public IconChoiceButtonVm FaceDownButtonVm { get; }

        public bool IsFaceUpOrientation
        {
            get => hcpSettings.HcpData.SceneListenerDirectedUp;
            set
            {
                hcpSettings.HcpData.SceneListenerDirectedUp = value;
                this.RaisePropertyChanged();
            }
        }

        public IList<ContentCultureInfo> ContentCultures { get; }

        public IEnumerable<CultureInfo> UICultures => cultureProvider.GetInstalledUICultures();

        public CultureInfo UICulture
        {
            // A stored culture name that is blank, unknown or not installed resolves to the
            // provider's default UI culture.
            get { return GetCultureInfo(hcpSettings.HcpData.ApplicationCulture, UICultures, cultureProvider.DefaultUICulture); }
            set
            {
                // A null value stores a null name, so the getter then returns the default. The
                // manager receives the resolved culture, not the raw value.
                hcpSettings.HcpData.ApplicationCulture = value?.Name;
                currentCultureManager.UiCulture = UICulture;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged(nameof(ContentCultures));
                this.RaisePropertyChanged(nameof(ContentCulture));
            }
        }

        public ContentCultureInfo ContentCulture
        {
            get
            {
                // A new wrapper is built on each read from the stored name, restricted to the
                // cultures captured in the constructor.
                return new ContentCultureInfo(GetCultureInfo(hcpSettings.HcpData.ContentCulture
                                                           , ContentCultures.Select(c => c.CultureInfo)
                                                           , cultureProvider.DefaultContentCulture));
            }

            set
            {
                // The value itself must not be null, but its CultureInfo may be; a null stores a
                // null name, and the default content culture is then pushed to the manager.
                hcpSettings.HcpData.ContentCulture = value.CultureInfo?.Name;
                currentCultureManager.ContentCulture = ContentCulture.CultureInfo;
                this.RaisePropertyChanged();
            }
        }

        public MeasurementUnits MeasurementUnit
        {
            get => hcpSettings.HcpData.SceneUnits;
            set
            {
                hcpSettings.HcpData.SceneUnits = value;
                this.RaisePropertyChanged();
            }
        }

        public string ImportPath
        {
            get => hcpSettings.HcpData.DefaultImportSoundsPath;
            set
            {
                hcpSettings.HcpData.DefaultImportSoundsPath = value;
                this.RaisePropertyChanged();
            }
        }

        public bool AutoplayScenes
        {
            get => hcpSettings.HcpData.AutoplayScenes;
            set
            {
                hcpSettings.HcpData.AutoplayScenes = value;
                this.RaisePropertyChanged();
            }
        }

        public AudioDeviceSelectorVm AudioDeviceSelector { get; }

        public GridLength HeaderColumnWidth
        {
            get => headerColumnWidth;
            set => this.RaiseAndSetIfChanged(ref headerColumnWidth, value);
        }

        /// <summary>
        /// The stored values are reapplied only after the culture handlers are attached, so the UI
        /// starts in step with both HcpData and the culture manager.
        /// </summary>
        public override void OnOpen()
        {
            base.OnOpen();
            AudioDeviceSelector.OnOpen();
            currentCultureManager.UiCultureChanged += OnCurrentCultureManagerUiCultureChanged;
            currentCultureManager.ContentCultureChanged += OnCurrentCultureManagerContentCultureChanged;
            ResetSettings();
        }

        /// <summary>
        /// The culture handlers are detached first, so culture changes that happen while closing
        /// are no longer written back into HcpData.
        /// </summary>
        public override void OnClose()
        {
            currentCultureManager.UiCultureChanged -= OnCurrentCultureManagerUiCultureChanged;
            currentCultureManager.ContentCultureChanged -= OnCurrentCultureManagerContentCultureChanged;
            AudioDeviceSelector.OnClose();
            // The values logged are the ones about to be saved, plus the audio manager's current
            // configuration.
            Logger.TraceUser(userInfo.UserId, "Configuration", "Software configuration changed", "Configuration",
                             new KeyValuePair<string, object>("UICulture", hcpSettings.HcpData.ApplicationCulture),
                             new KeyValuePair<string, object>("ContentCulture", hcpSettings.HcpData.ContentCulture),
                             new KeyValuePair<string, object>("Units", hcpSettings.HcpData.SceneUnits),
                             new KeyValuePair<string, object>("ListenerPosition", hcpSettings.HcpData.SceneListenerDirectedUp),
                             new KeyValuePair<string, object>("AudioDevice", audioSettings.AudioData.CurrentConfiguration.ToString()));
            // Both managers are saved on every close, whether or not anything was edited.
            hcpSettings.Save();
            audioSettings.Save();
            base.OnClose();
        }

        /// <summary>
        /// Resolves a stored culture name against an allowed set. A blank name or a name that
        /// CultureInfo cannot resolve returns the default, and the second case is logged. A valid
        /// culture that is missing from the collection also returns the default. The match goes
        /// through CultureInfo equality, not object identity.
        /// </summary>
        private CultureInfo GetCultureInfo(string input, IEnumerable<CultureInfo> collection, CultureInfo defaultCulture)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return defaultCulture;
            }

            try
            {
                CultureInfo cultureInfo = CultureInfo.GetCultureInfo(input);
                return collection.Contains(cultureInfo) ? cultureInfo : defaultCulture;
            }
            catch (CultureNotFoundException ex)
            {
                Logger.LogException(ex, $"Failed to resolve culture from settings ({input}).");
                return defaultCulture;
            }
        }

        private void ResetSettings()
        {
            // Change tracking is off while each stored value is reassigned to itself through its
            // setter. This refreshes bindings and pushes the cultures to the manager. The finally
            // block turns tracking back on even if a setter throws.
            hcpSettings.HcpData.IsTrackingChanges = false;
            try
            {
                IsFaceUpOrientation = hcpSettings.HcpData.SceneListenerDirectedUp;
                UICulture = GetCultureInfo(hcpSettings.HcpData.ApplicationCulture, UICultures, cultureProvider.DefaultUICulture);
                ContentCulture = new ContentCultureInfo(GetCultureInfo(hcpSettings.HcpData.ContentCulture
                                                                     , ContentCultures.Select(x => x.CultureInfo)
                                                                     , cultureProvider.DefaultContentCulture));
                MeasurementUnit = hcpSettings.HcpData.SceneUnits;
                ImportPath = hcpSettings.HcpData.DefaultImportSoundsPath;
                AutoplayScenes = hcpSettings.HcpData.AutoplayScenes;
            }
            finally
            {
                hcpSettings.HcpData.IsTrackingChanges = true;
            }
        }

        private void OnResetCommand()
        {
            string title = SettingsResources.Current.CustomizeSoftwareViewResetMessageTitle.Value;
            string instructions = SettingsResources.Current.CustomizeSoftwareViewResetInstructionsTitle.Value;
            var cancelButton = new MessageDialogButton(SettingsResources.Current.CustomizeSoftwareViewResetMessageCancelButtonTitle.Value);
            var resetButton = new MessageDialogButton(SettingsResources.Current.CustomizeSoftwareViewResetMessageResetButtonTitle.Value);
            // The dialog result is matched by reference against the reset button, so cancel or any
            // other result leaves the settings unchanged.
            messageDialogService.ShowDialog(title, instructions, resetButton, cancelButton)
                                .ContinueWith(
                                t =>
                                {
                                    if (t.Result == resetButton)
                                    {
                                        hcpSettings.HcpData.SceneListenerDirectedUp = true;
                                        hcpSettings.HcpData.ApplicationCulture = null;
                                        hcpSettings.HcpData.ContentCulture = null;
                                        // Zero is the enum's zero value. The null culture names
                                        // make ResetSettings resolve both cultures to the provider
                                        // defaults.
                                        hcpSettings.HcpData.SceneUnits = 0;
                                        hcpSettings.HcpData.DefaultImportSoundsPath = string.Empty;
                                        hcpSettings.HcpData.AutoplayScenes = false;
                                        hcpSettings.HcpData.ShowWelcomeScreen = true;
                                        // ResetSettings applies the cleared values through the
                                        // setters, so bindings see the defaults.
                                        ResetSettings();

                                        // notify app about culture changes
                                        currentCultureManager.ContentCulture = ContentCulture.CultureInfo;
                                        currentCultureManager.UiCulture = UICulture;
                                    }
                                },
                                TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Culture changes made elsewhere are mirrored here, and the UICulture setter also writes
        /// them into HcpData.
        /// </summary>
        private void OnCurrentCultureManagerUiCultureChanged(object sender, EventArgs e)
        {
            UICulture = currentCultureManager.UiCulture;
        }

        private void OnCurrentCultureManagerContentCultureChanged(object sender, EventArgs e)
        {
            // The manager's culture is wrapped and passed through the setter, so it is stored only
            // by name and re-resolved against the installed content cultures.
            ContentCulture = new ContentCultureInfo(currentCultureManager.ContentCulture);
        }

        /// <summary>
        /// Pairs a unit value with its localized description for binding.
        /// </summary>
        public class MeasurementUnitSelector
        {
            public MeasurementUnitSelector(MeasurementUnits mu)
            {
                Unit = mu;
            }

            public MeasurementUnits Unit { get; }

            public ILocalized<string> Description => Unit.GetDescription();
        }
    }
}
