/*
 * Drives the audio clip ringtones screen. It gives the indicator base class one section of three
 * beep on/off trimmers and keeps an IsEnabled flag set by whether the active fitting session is
 * audio-clip compatible. IsEnabled is computed at initialization and again on each instrument
 * settings requery. A change raises a property-changed notification and IsEnabledChanged.
 * HasContentToShow reports whether any selected instrument has wireless RF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Indicators;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.AudioClipRingtones;

[Export(typeof(AudioClipRingtonesViewModel))]
public class AudioClipRingtonesViewModel : IndicatorsViewModelBase, IContentAware
{
    private readonly Lazy<ITrimmerManager> trimmerManager;
    private readonly Lazy<ISelectionSupport> selectionSupport;

    /// <summary>
    /// Starts with an empty delegate, so there is at least one handler even before anyone
    /// subscribes.
    /// </summary>
    public virtual event EventHandler IsEnabledChanged = delegate { };

    [ImportingConstructor]
    public AudioClipRingtonesViewModel(
        Lazy<ITrimmerManager> trimmerManager,
        IViewModelSupport viewModelSupport,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<IFittingSupport> fittingSupport,
        Lazy<ISpokenNotificationManager> spokenNotificationManager,
        SideCouplingData.Factory sideCouplingDataFactory,
        IndicatorToggleCommandWithDemo.Factory indicatorToggleCommandWithDemoFactory,
        IndicatorOptionCommand.Factory indicatorOptionCommandFactory)
        : base(viewModelSupport, selectionSupport, fittingSupport, spokenNotificationManager, sideCouplingDataFactory, indicatorToggleCommandWithDemoFactory, indicatorOptionCommandFactory)
    {
        this.trimmerManager = trimmerManager;
        this.selectionSupport = selectionSupport;
    }

    public override void Initialize()
    {
        base.Initialize();
        UpdateIsEnabled();
    }

    /// <summary>
    /// Static, so every instance shares it. Each item ties a trimmer name to a demo id for the
    /// Confirm notification type; only the VoIP item also sets a description key.
    /// </summary>
    private static readonly IndicatorSection RingtoneIndicatorsSection = new IndicatorSection("AudioClipRingtones", "IndicatorGeneral", "Ringtones")
        .AddItem(new IndicatorId {
            TrimmerName = "AudioClipMobileBeepOnOff",
            DemoIdByType = { { NotificationType.Confirm, "MobileBeep" } }
        })
        .AddItem(new IndicatorId {
            TrimmerName = "AudioClipLandlineBeepOnOff",
            DemoIdByType = { { NotificationType.Confirm, "LandlineBeep" } }
        })
        .AddItem(new IndicatorId {
            TrimmerName = "AudioClipVoIPBeepOnOff",
            DescriptionKey = "String.AudioClipRingtones.VoIP.Description",
            DemoIdByType = { { NotificationType.Confirm, "VoIPBeep" } }
        });

    protected override IEnumerable<IndicatorSection> TrimmerConstants
    {
        get
        {
            // The base class gets exactly one section from this view model.
            yield return RingtoneIndicatorsSection;
        }
    }

    public override void CleanupAfterClosing()
    {
        // Side coupling is uninitialized before the base cleanup runs.
        SideCoupling.Uninitialize();
        base.CleanupAfterClosing();
    }

    protected override void OnInstrumentSettingsRequerySuggested(
        Galmeria.Phoenix.Application.ApplicationCore.InstrumentSettingsRequerySuggestedEvent eventData)
    {
        base.OnInstrumentSettingsRequerySuggested(eventData);
        UpdateIsEnabled();
    }

    public override string HelpId => "Help.26_EndFitting_ButtonsIndicators";

    /// <summary>
    /// Any gives false when no instruments are selected.
    /// </summary>
    public bool HasContentToShow => selectionSupport.Value.Instruments.Any(InstrumentFeatures.HasWirelessRF);

    private bool isEnabled;
    public bool IsEnabled {
        get => isEnabled;
        protected set {
            // An unchanged value returns early, so neither notification nor IsEnabledChanged
            // fires.
            if (isEnabled == value)
                return;

            isEnabled = value;
            RaisePropertyChanged(nameof(IsEnabled), nameof(IsEnabled));

            IsEnabledChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    private void UpdateIsEnabled()
    {
        // Checked against the active fitting session through the trimmer and selection services.
        IsEnabled = IndicatorsTrimmerHelper.IsAudioclipCompatible(trimmerManager, selectionSupport, ActiveFittingSessionId);
    }
}
