/*
 * Builds the left, right and binaural-coordination mute commands for push buttons and keeps them
 * in step with each new trimmer set. Update refreshes the Left, Right and Synchronize commands
 * that Initialize assigns, so Initialize is expected to run first. Each Update reads every side's
 * "MuteOnOff" trimmer into availability, checked and writable state. It then re-reads which
 * instruments are rechargeable and finally reads "BinauralMuteOnOff". Executing a command writes
 * that command's checked state back through the base class's ModifyTrimmer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
   [Export(typeof(MuteCommands), IsSingleton = false)]
   public class MuteCommands : PushButtonsCommands
   {
      /// <summary>
      /// Per-side availability of the MuteOnOff trimmer; combined with HasInstrument, it decides
      /// whether a side command is available.
      /// </summary>
      private readonly ObservableSideable<bool> isMuteTrimmerAvailable;
      /// <summary>
      /// Writability of the binaural mute trimmer, which enables Synchronize. It is only updated
      /// while binaural coordination is available, so otherwise it keeps its last value.
      /// </summary>
      private bool canModifyBinauralMuteTrimmer;
      private readonly ObservableSideable<bool> canModifyMute;
      /// <summary>
      /// Starts true, so before the first Update binaural availability depends only on
      /// compatibility and the rechargeable flags.
      /// </summary>
      private bool isBinauralMuteTrimmerAvailable = true;
      /// <summary>
      /// Replaced on every Update; IsBinauralCoordinationAvailable reads it.
      /// </summary>
      private Sideable<bool> isRechargeable = new Sideable<bool>();

      [ImportingFactory]
      public delegate MuteCommands Factory();

      [ImportingConstructor]
      public MuteCommands(Lazy<IProvideFittingSession> provideFittingSession, Lazy<ISelectionSupport> selectionSupport, Lazy<IPhoenixStringResolver> stringResolver, Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<ILocalControlsSupport> localControlsSupport)
         : base(provideFittingSession, selectionSupport, stringResolver, trimmerManager, undoRedoManager, localControlsSupport)
      {
         Behavior = LocalControlBehavior.Mute;
         isMuteTrimmerAvailable = new ObservableSideable<bool>();
         canModifyMute = new ObservableSideable<bool>();
      }

      public override void Initialize()
      {
         base.Initialize();

         Left = CreateSideCommand(StrictSide.Left);
         Right = CreateSideCommand(StrictSide.Right);

         // Executing writes Synchronize's checked state to BinauralMuteOnOff for all available
         // sides; it can execute only if that trimmer was writable at the last update.
         Synchronize = new UICommand(ExecuteBinauralMute, CanExecuteBinauralMute, 
         () => IsBinauralCoordinationAvailable)
         {
            Id = "PushButtons.BinauralMute",
            LabelKey = "String.PushButtons.BinauralCoordination"
         };
      }
   
      public override void Update(Trimmer[] trimmers)
      {
         base.Update(trimmers);

         UpdateSide(StrictSide.Left, trimmers);
         UpdateSide(StrictSide.Right, trimmers);

         // Must run before UpdateBinauralMute and Refresh, because IsBinauralCoordinationAvailable
         // reads isRechargeable.
         UpdateIsRechargeable();
         // Computes the binaural availability that the Synchronize.Refresh call below depends on.
         UpdateBinauralMute(trimmers);

         Left.Refresh();
         Right.Refresh();
         Synchronize.Refresh();
      }

      public override bool IsBinauralCoordinationAvailable
      {
         get
         {
            //For Recharge units that have an active "Charging" state. Disable the BC Mute on both sides.
            //Otherwise, if BC Mute would be Off on both sides in "Charging" state. Once the unit is seated in the charger
            //(no charging state) the user would not be able to change its BC state.
            if(isRechargeable.Left || isRechargeable.Right)
            {
               return false;
            }

            // BinauralCompatibleInstruments is captured in Initialize, while the trimmer flag
            // comes from the latest Update.
            return BinauralCompatibleInstruments && isBinauralMuteTrimmerAvailable;
         }
      }

      protected virtual IUICommand CreateSideCommand(StrictSide side)
      {
         // For the left side the Id is "PushButtons.Mute.Left", and the label key is the default
         // prefix followed by "Mute".
         return new UICommand(() => ExecuteMute(side), () => CanExecuteMute(side), () => IsMuteAvailable(side))
         {
            LabelKey = DefaultCommandLabelPrefix + Behavior,
            Id = "PushButtons.Mute." + side
         };
      }

      protected virtual bool IsMuteAvailable(StrictSide side)
      {
         return HasInstrument[side] && isMuteTrimmerAvailable[side];
      }

      protected void ExecuteMute(StrictSide side)
      {
         // Sends the side command's current checked state as the new on/off value for that side
         // only.
         ModifyTrimmer("MuteOnOff", IsChecked(side), null, side);
      }

      protected bool CanExecuteMute(StrictSide side)
      {
         return canModifyMute[side];
      }

      private void UpdateBinauralMute(IEnumerable<Trimmer> trimmers)
      {
         // The value and IsReadOnly are read only when IsBinauralCoordinationAvailable holds,
         // which includes the availability just computed.
         var binauralMuteTrimmer = trimmers.TryGetBinauralTrimmer("BinauralMuteOnOff");
         isBinauralMuteTrimmerAvailable = binauralMuteTrimmer.IsAvailable();
         if (IsBinauralCoordinationAvailable)
         {
            Synchronize.IsChecked = binauralMuteTrimmer.ExtractTrimmerValue();
            canModifyBinauralMuteTrimmer = !binauralMuteTrimmer.IsReadOnly;
         }
      }

      private void UpdateSide(StrictSide side, IEnumerable<Trimmer> trimmers)
      {
         var muteTrimmer = trimmers.TryGetSideTrimmer(side, "MuteOnOff");
         isMuteTrimmerAvailable[side] = muteTrimmer.IsAvailable();

         // When the trimmer is missing, only the availability flag is updated; the checked state
         // and writability keep their previous values.
         if (muteTrimmer != null)
         {
            this[side].IsChecked = muteTrimmer.ExtractTrimmerValue();
            canModifyMute[side] = !muteTrimmer.IsReadOnly;
         }
      }

      private bool CanExecuteBinauralMute()
      {
         return canModifyBinauralMuteTrimmer;
      }

      private void ExecuteBinauralMute()
      {
         // Because the trimmer name is binaural, the path ignores the sides; they still shape the
         // undo action name.
         ModifyTrimmer("BinauralMuteOnOff", Synchronize.IsChecked, null, AvailableSides.ToArray());
      }

      private void UpdateIsRechargeable()
      {
         var instruments = SelectionSupport.Value.Instruments;

         // Re-read from the current selection on each Update, so a changed instrument is picked up
         // before binaural availability is evaluated.
         isRechargeable = new Sideable<bool>
         {
            Left = InstrumentFeatures.IsRechargeable(instruments.Left),
            Right = InstrumentFeatures.IsRechargeable(instruments.Right)
         };
      }
   }
}
