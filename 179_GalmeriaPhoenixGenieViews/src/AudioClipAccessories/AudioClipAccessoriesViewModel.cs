/*
 * Drives the audio clip accessories tab. It holds per-side power bass and general perception
 * trimmer items plus a side coupling item, and keeps a flag saying whether the selected
 * instruments support the audio clip. Initialize refreshes that flag, then initializes every item
 * and collects the queried paths of items on sides that have an instrument. It fetches prescribed
 * values for all of them in one TrimmerManager call. Event subscription and settings requery are
 * passed on to every item after the base class has handled them, and the device filter and pairing
 * texts come from the overrides used by AccessoriesTabViewModelBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.Interactivity; // dead using
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Accessories;

namespace Galmeria.Phoenix.GenieViews.AudioClipAccessories
{
   [Export(typeof(AudioClipAccessoriesViewModel))]
   public class AudioClipAccessoriesViewModel: AccessoriesTabViewModelBase
   {
      /// <summary>
      /// The event starts with an empty handler, so it is never null. UpdateAudioClipCompatibility
      /// raises it whenever HiSupportAudioClip changes.
      /// </summary>
      public override event EventHandler IsEnabledChanged = (a, b) => { };

      /// <summary>
      /// Holds one collection per side, filled once in the constructor. The two properties below
      /// expose them, and the loops in this class enumerate both sides through this field.
      /// </summary>
      private readonly ObservableSideable<UICollection<AudioClipConfigurationData>> generalPerception = new (new UICollection<AudioClipConfigurationData>(), new UICollection<AudioClipConfigurationData>());

      [ImportingConstructor]
      public AudioClipAccessoriesViewModel(IViewModelSupport viewModelSupport,
                                           Lazy<IConnectivityDeviceManager> deviceManager,
                                           Lazy<IKnowConnectedSides> connectedSidesInfo,
                                           Lazy<ISelectionSupport> selectionSupport,
                                           Lazy<ITrimmerManager> trimmerManager,
                                           SideCouplingData.Factory sideCouplingDataFactory,
                                           PowerBassAudioClip.Factory powerBassAudioClipFactory,
                                           RemoteMicLoudnessData.Factory remoteMicLoudnessDataFactory,
                                           MRelativeToRemoteMicData.Factory mRelativeToRemoteMicDataFactory,
                                           AudioClipSoundQualityData.Factory audioClipSoundQualityDataFactory)
            : base(viewModelSupport, deviceManager, connectedSidesInfo, selectionSupport, trimmerManager)
      {
         // Each side gets its own PowerBassAudioClip from the factory. The loops below treat the
         // sideable as a sequence of these two items.
         PowerBassAudioClip = new ObservableSideable<PowerBassAudioClip>(
            powerBassAudioClipFactory(StrictSide.Left),
            powerBassAudioClipFactory(StrictSide.Right)
         );

         this.LeftGeneralPerception.Reset(new AudioClipConfigurationData[] // the items share only their base (as TVAccessoriesViewModel writes it)
         {
            remoteMicLoudnessDataFactory(StrictSide.Left),
            mRelativeToRemoteMicDataFactory(StrictSide.Left),
            audioClipSoundQualityDataFactory(StrictSide.Left)
         });
         this.RightGeneralPerception.Reset(new AudioClipConfigurationData[]
         {
            remoteMicLoudnessDataFactory(StrictSide.Right),
            mRelativeToRemoteMicDataFactory(StrictSide.Right),
            audioClipSoundQualityDataFactory(StrictSide.Right)
         });

         // Side coupling is offered only for a binaural selection where both the left and the
         // right instrument have wireless RF.
         bool IsFeatureAvailable() => selectionSupport.Value.IsBinaural &&
                                      selectionSupport.Value.Instruments.Left.HasWirelessRF() &&
                                      selectionSupport.Value.Instruments.Right.HasWirelessRF();
         // The function itself, not its result, is handed to the factory, so each call checks the
         // selection as it stands at that moment.
         this.SideCoupling = sideCouplingDataFactory(IsFeatureAvailable);
      }

      protected override IEnumerable<DeviceType> SupportedDevices =>
         new[]
         {
            DeviceType.Audioclip // the audio clip tab's bonded device (DeviceType.Electronics -> Audioclip; 211 converts device types by name, so no alias)
         };
      protected override string PairingStatusFormatKey => "String.Accessories.PairingStatus.AudioClip.Format(Device)";
      protected override string NoDevicesPairedResourceKey => "String.Accessories.PairingStatus.AudioClip.NoDevices";
      /// <summary>
      /// Set in AddCommands, where it is built from the launch command.
      /// </summary>
      public UICommand UpdateFirmwareCommand { get => GetBackingValue<UICommand>(); set => SetBackingValue(value); }
      /// <summary>
      /// Written only by UpdateAudioClipCompatibility, which compares against this value before
      /// raising IsEnabledChanged.
      /// </summary>
      public bool HiSupportAudioClip { get => GetBackingValue<bool>(); private set => SetBackingValue(value); }
      public SideCouplingData SideCoupling { get; private set; }

      public ObservableSideable<PowerBassAudioClip> PowerBassAudioClip { get; private set; }

      public UICollection<AudioClipConfigurationData> LeftGeneralPerception => this.generalPerception.Left;
      /// <summary>
      /// True when at least one left item reports IsAvailable. An empty collection, or one where
      /// all items are unavailable, gives false, and the right side works the same way.
      /// </summary>
      public bool HasLeftGeneralPerception => this.generalPerception.Left.Any(trimmer => trimmer.IsAvailable);
      public UICollection<AudioClipConfigurationData> RightGeneralPerception => this.generalPerception.Right;
      public bool HasRightGeneralPerception => this.generalPerception.Right.Any(trimmer => trimmer.IsAvailable);

      public override void Initialize()
      {
         base.Initialize();
         // Refreshes HiSupportAudioClip, and may raise IsEnabledChanged, before any item is
         // initialized.
         UpdateAudioClipCompatibility();

         // Paths from both sides are gathered so the prescribed values come back in a single call
         // instead of one call per item.
         List<string> prescriptionPaths = new ();
         foreach (var side in new [] {StrictSide.Left, StrictSide.Right})
         {
            // Each item is initialized before its QueriedPaths is read. A side without an
            // instrument is still initialized, but its paths are not requested.
            this.PowerBassAudioClip[side].Initialize();
            if(SelectionSupport.Value.HasInstrument(side) && this.PowerBassAudioClip[side].QueriedPaths != null)
            {
               prescriptionPaths.AddRange(this.PowerBassAudioClip[side].QueriedPaths);
            }

            foreach (var trimmer in this.generalPerception[side])
            {
               trimmer.Initialize();
               if (SelectionSupport.Value.HasInstrument(side) && trimmer.QueriedPaths != null)
               {
                  prescriptionPaths.AddRange(trimmer.QueriedPaths);
               }
            }
         }

         // The result is typed Trimmer?[], so entries can be null. The same array is handed to
         // every item on both sides.
         Trimmer?[] prescribedTrimmers = TrimmerManager.Value.GetPrescribedTrimmers(ActiveFittingSessionId, prescriptionPaths.ToArray());

         foreach (var trimmer in this.PowerBassAudioClip)
         {
            trimmer.SetPrescribedValue(prescribedTrimmers);
         }
         foreach (var comparisonList in this.generalPerception)
         {
            foreach (var trimmer in comparisonList)
            {
               trimmer.SetPrescribedValue(prescribedTrimmers);
            }
         }

         // Side coupling is initialized last, after all trimmer items have received their
         // prescribed values.
         SideCoupling.Initialize();
      }

      protected override void SubscribeToEvents()
      {
         base.SubscribeToEvents();

         foreach (var trimmer in this.PowerBassAudioClip)
         {
            trimmer.SubscribeToEvents();
         }

         foreach (var comparisonList in this.generalPerception)
         {
            foreach (var trimmer in comparisonList)
            {
               trimmer.SubscribeToEvents();
            }
         }
      }

      protected override void UnsubscribeFromEvents()
      {
         base.UnsubscribeFromEvents();

         foreach (var trimmer in this.PowerBassAudioClip)
         {
            trimmer.UnsubscribeFromEvents();
         }

         foreach (var comparisonList in this.generalPerception)
         {
            foreach (var trimmer in comparisonList)
            {
               trimmer.UnsubscribeFromEvents();
            }
         }
      }

      protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
      {
         base.OnInstrumentSettingsRequerySuggested(eventData);

         // A settings change can alter audio clip compatibility, so the flag is checked again
         // before the items reload.
         UpdateAudioClipCompatibility();

         // Reloads every power bass item and every general perception item on both sides with the
         // changed settings.
         foreach (var trimmer in this.PowerBassAudioClip)
         {
            trimmer.Initialize();
         }

         foreach (var comparisonList in this.generalPerception)
         {
            foreach (var trimmer in comparisonList)
            {
               trimmer.Initialize();
            }
         }
      }

      protected override void AddCommands()
      {
         base.AddCommands();

         // The firmware command is built from the existing launch command and given its own Id and
         // label key.
         var launchCommand = GetCommand("MenuAndToolBar.Hattori.Launch");
         UpdateFirmwareCommand = new UICommand(launchCommand)
         {
            Id = "UpdateFirmware",
            LabelKey = "String.Command.MenuAndToolBar.Hattori.UpgradeInstrument.Description"
         };
      }

      private void UpdateAudioClipCompatibility()
      {
         var hiSupportAudioClip = IndicatorsTrimmerHelper.IsAudioclipCompatible(TrimmerManager, this.SelectionSupport, ActiveFittingSessionId);
         // Returns early when the value is unchanged, so IsEnabledChanged fires only on a real
         // change, for example from false to true.
         if (hiSupportAudioClip == HiSupportAudioClip) return;

         HiSupportAudioClip = hiSupportAudioClip;
         IsEnabledChanged?.Invoke(this, EventArgs.Empty);
      }
   }
}
