/*
 * View model for the troubleshooting text shown after a failed firmware update in the demo wizard:
 * a header, localized suggestions and a footer. The public SetScenario maps an UpgradeError to a
 * scenario. The private overload then stores the scenario, failed side and medium, chooses string
 * keys by scenario and medium, and localizes them. HandleTroubleshootingAfterReconnect compares
 * the instruments found after reconnecting with those found before. It then either resets or shows
 * ReconnectFailed for the missing side, reusing the stored medium. OnLanguageChanged rebuilds all
 * text from the stored state, and Reset clears it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade;

namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
  public class DemoFlexWizardTroubleshootData : PhoenixViewModelBase
  {
    /// <summary>
    /// Both callbacks run on every SetScenario call. One supplies the header text for a side; the
    /// other supplies the instrument detected there, which may be null.
    /// </summary>
    public DemoFlexWizardTroubleshootData(IViewModelSupport viewModelSupport,
      Func<StrictSide, string> getHiProgressAdditionalInfo,
      Func<StrictSide, HiFirmwareInformationData> getDetectedInstrumentAtSide) : base(viewModelSupport)
    {
      this.getHiProgressAdditionalInfo = getHiProgressAdditionalInfo;
      this.getDetectedInstrumentInfoAtSide = getDetectedInstrumentAtSide;
      Suggestions = new ObservableCollection<string>();
      Header = string.Empty;
      Footer = string.Empty;
    }

    public string Header
    {
      get { return GetBackingValue<string>(); }
      set { SetBackingValue(value); }
    }

    public ObservableCollection<string> Suggestions
    {
      get { return GetBackingValue<ObservableCollection<string>>(); }
      set { SetBackingValue(value); }    }

    public string Footer
    {
      get { return GetBackingValue<string>(); }
      set { SetBackingValue(value); }
    }

    public DemoFlexWizardTroubleshootScenario CurrentScenario
    {
      get { return GetBackingValue<DemoFlexWizardTroubleshootScenario>(); }
      set { SetBackingValue(value); }    }

    /// <summary>
    /// Here the medium comes before the side, the reverse of the public overload. NoScenario goes
    /// to Reset, which leaves failedSide null so that OnLanguageChanged returns early.
    /// </summary>
    private void SetScenario(DemoFlexWizardTroubleshootScenario scenario,UpgradeCommunicationMedium upgradeMedium,StrictSide side, bool showFooter = true )
    {
      if (scenario == DemoFlexWizardTroubleshootScenario.NoScenario)
      {
        Reset();
        return;
      }
      CurrentScenario = scenario;
      // Side and medium are stored so that OnLanguageChanged and
      // HandleTroubleshootingAfterReconnect can rebuild the text later.
      failedSide = side;
      this.upgradeMedium = upgradeMedium;
      var upgradingInstrumentInfo = getDetectedInstrumentInfoAtSide(side);
      // With no detected instrument the flag is false. With no battery data, the instrument is
      // treated as not rechargeable when the condition is evaluated.
      var isFittingInTheChargerSupported = upgradingInstrumentInfo != null && EvaluateCondition("IsFittingInTheChargerSupported", new Tuple<Version, bool>(upgradingInstrumentInfo.InstrumentGeneration, upgradingInstrumentInfo.BatteryData?.IsRechargeable ?? false ));

      // Clearing first makes a repeated call, such as after a language change, replace the
      // suggestions instead of appending to them.
      Suggestions.Clear();
      Suggestions.AddRange(MapScenarioToTroubleshootingSuggestions(scenario, upgradeMedium, isFittingInTheChargerSupported).Select(GetLocalizedString));
      // ReconnectFailed uses a fixed header; every other scenario asks the callback for the side's
      // progress text.
      Header = scenario != DemoFlexWizardTroubleshootScenario.ReconnectFailed ? getHiProgressAdditionalInfo(side) : GetLocalizedString("String.DemoManager.Wizard.ProgressInfo.UpdateFailed.InstrumentIsNotAvailable");
      // An empty footer also tells OnLanguageChanged to keep hiding it when it rebuilds.
      if (showFooter)
      {
        Footer = GetLocalizedString(MapScenarioToFooter(scenario));
      }
      else
      {
        Footer = string.Empty;
      }
      RaisePropertyChanged(nameof(Suggestions), nameof(SetScenario));
    }
    
    public void SetScenario(UpgradeError error,StrictSide side,UpgradeCommunicationMedium upgradeMedium, bool showFooter = true ) 
    {
      SetScenario(UpgradeErrorToTroubleshootScenario(error),upgradeMedium,side, showFooter);
    }

    public void HandleTroubleshootingAfterReconnect(IEnumerable<HiFirmwareInformationData> previouslyDetectedInstruments, ObservableSideable<HiFirmwareInformationData> detectedInstruments)
    {
      if (DetectedAllPreviousInstruments(previouslyDetectedInstruments, detectedInstruments))
      {
        Reset();
        return;
      }
      // Picks the side taken as missing. If Left was detected, Right failed; otherwise Left
      // failed. For example, with both sides before and only Left after, Right is shown. If
      // nothing was detected, Left is reported.
      var side = detectedInstruments.HasLeft ? StrictSide.Right : StrictSide.Left;
      // The footer is suppressed. The medium is the one stored by the last SetScenario, or Unknown
      // if none ran.
      SetScenario(DemoFlexWizardTroubleshootScenario.ReconnectFailed,upgradeMedium,side, false);
    }

    public void Reset()
    {
      CurrentScenario = DemoFlexWizardTroubleshootScenario.NoScenario;
      failedSide = null;
      Suggestions.Clear();
      Header = string.Empty;
      Footer = string.Empty;
      RaisePropertyChanged(nameof(Suggestions) ,nameof(Reset));
    }

    /// <summary>
    /// A null previous list counts as not all found, which leads to ReconnectFailed. An empty list
    /// makes All return true, which leads to Reset. Each previous instrument must match on both
    /// side and serial.
    /// </summary>
    private bool DetectedAllPreviousInstruments(IEnumerable<HiFirmwareInformationData> previouslyDetectedInstruments, ObservableSideable<HiFirmwareInformationData> detectedInstruments)
    {
      if (previouslyDetectedInstruments == null)
      {
        return false;
      }
      return previouslyDetectedInstruments.All(x => detectedInstruments.Any(v => v.Side == x.Side && v.Serial == x.Serial));
    }

    /// <summary>
    /// For the Telriria medium, the two availability scenarios and Unknown get three suggestions.
    /// For other media, the flag only changes the third suggestion of InstrumentIsNotAvailable.
    /// </summary>
    private static IEnumerable<string> MapScenarioToTroubleshootingSuggestions(DemoFlexWizardTroubleshootScenario troubleshootScenario, UpgradeCommunicationMedium medium, bool useFittingInTheChargerStrings = false)
    {
      // The Telriria medium overrides the texts for availability and unknown errors; other
      // scenarios fall through to the general mapping.
      if (medium == UpgradeCommunicationMedium.TelririaProgrammer) // the Telriria programmer medium (Telriria -> TelririaProgrammer; the enum is iterated)
      {
        switch (troubleshootScenario)
        {
          case DemoFlexWizardTroubleshootScenario.CommunicationMediumIsNotAvailable:
          case DemoFlexWizardTroubleshootScenario.InstrumentIsNotAvailable:
          case DemoFlexWizardTroubleshootScenario.Unknown:
            return new[]
            {
              "String.DemoManager.Wizard.ProgressInfo.UpdateFailed.Troubleshooting.TelririaProgrammerIsNotAvailable.1",
              "String.DemoManager.Wizard.ProgressInfo.UpdateFailed.Troubleshooting.TelririaProgrammerIsNotAvailable.2",
              "String.DemoManager.Wizard.ProgressInfo.UpdateFailed.Troubleshooting.TelririaProgrammerIsNotAvailable.3",
            };
        }
      }
      switch (troubleshootScenario)
      {
        case DemoFlexWizardTroubleshootScenario.CommunicationMediumIsNotAvailable:
          return new[] { "String.DemoManager.Wizard.ProgressInfo.UpdateFailed.Troubleshooting.CommunicationMediumIsNotAvailable" };
        case DemoFlexWizardTroubleshootScenario.InstrumentLowBattery:
          return new[] { "String.DemoManager.Wizard.ProgressInfo.UpdateFailed.Troubleshooting.InstrumentLowBattery" };
        case DemoFlexWizardTroubleshootScenario.InstrumentIsNotAvailable:
          return new[]
          {
            "String.DemoManager.Wizard.ProgressInfo.UpdateFailed.Troubleshooting.InstrumentIsNotAvailable.Suggestion1",
            "String.DemoManager.Wizard.ProgressInfo.UpdateFailed.Troubleshooting.InstrumentIsNotAvailable.Suggestion2",
            useFittingInTheChargerStrings
              ? "String.DemoManager.Wizard.ProgressInfo.UpdateFailed.Troubleshooting.InstrumentIsNotAvailable.Suggestion3.FittingInTheCharger"
              : "String.DemoManager.Wizard.ProgressInfo.UpdateFailed.Troubleshooting.InstrumentIsNotAvailable.Suggestion3"
          };
        case DemoFlexWizardTroubleshootScenario.ReconnectFailed:
          return new[] { "String.DemoManager.Wizard.ProgressInfo.ReconnectFailed.Troubleshooting" };
        case DemoFlexWizardTroubleshootScenario.Unknown:
          return new[] { "String.DemoManager.Wizard.ProgressInfo.UpdateFailed.Troubleshooting.Unknown" };
        // Catches NoScenario and any value not listed above.
        default:
          return new[] { "String.DemoManager.Wizard.ProgressInfo.UpdateFailed.Troubleshooting.Unknown" };
      }
    }

    /// <summary>
    /// Only InstrumentIsNotAvailable gets AdditionalInfo1; every other scenario gets
    /// AdditionalInfo2.
    /// </summary>
    private static string MapScenarioToFooter(DemoFlexWizardTroubleshootScenario troubleshootScenario)
    {
      switch (troubleshootScenario)
      {
        case DemoFlexWizardTroubleshootScenario.InstrumentIsNotAvailable:
          return "String.DemoManager.Wizard.ProgressInfo.UpdateFailed.Troubleshooting.AdditionalInfo1";
        default:
          return "String.DemoManager.Wizard.ProgressInfo.UpdateFailed.Troubleshooting.AdditionalInfo2";
      }
    }

    protected override void OnLanguageChanged()
    {
      if (CurrentScenario == DemoFlexWizardTroubleshootScenario.NoScenario)
      {
        return;
      }
      // Replays the stored scenario, medium and side so every text is localized again. A non-empty
      // footer means it was shown before.
      SetScenario(CurrentScenario,upgradeMedium,failedSide.Value, !string.IsNullOrEmpty(Footer));
    }

    /// <summary>
    /// Three battery-related errors all map to InstrumentLowBattery; any unlisted error becomes
    /// Unknown.
    /// </summary>
    private static DemoFlexWizardTroubleshootScenario UpgradeErrorToTroubleshootScenario(UpgradeError upgradeError)
    {
      switch (upgradeError)
      {
        case UpgradeError.CommunicationMediumIsNotAvailable: // the names of 226's UpgradeError (CommunicationMediumNotAvailable, InstrumentNotAvailable, BatteryTooLow)
          return DemoFlexWizardTroubleshootScenario.CommunicationMediumIsNotAvailable;
        case UpgradeError.InstrumentIsNotAvailable:
          return DemoFlexWizardTroubleshootScenario.InstrumentIsNotAvailable;
        case UpgradeError.InstrumentAccuOrBatteryLow:
        case UpgradeError.DisconnectedOrEmptyBattery:
        case UpgradeError.InstrumentLowBattery:
          return DemoFlexWizardTroubleshootScenario.InstrumentLowBattery;
        default:
          return DemoFlexWizardTroubleshootScenario.Unknown;
      }
    }

    private readonly Func<StrictSide, string> getHiProgressAdditionalInfo;
    private readonly Func<StrictSide, HiFirmwareInformationData> getDetectedInstrumentInfoAtSide;
    /// <summary>
    /// Null while no scenario is shown; set by each SetScenario call that shows one.
    /// </summary>
    private System.Nullable<StrictSide> failedSide;
    /// <summary>
    /// Unknown until the first SetScenario stores a medium.
    /// </summary>
    private UpgradeCommunicationMedium upgradeMedium = UpgradeCommunicationMedium.Unknown ;
  }
}
