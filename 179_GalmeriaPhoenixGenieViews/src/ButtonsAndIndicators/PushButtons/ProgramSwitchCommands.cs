/*
 * Builds the left, right and binaural-coordination program-switch commands for push buttons and
 * refreshes them from each trimmer set. Update reads each side's "ProgramChangeOnOff" trimmer into
 * availability, checked and writable state, then reads "BinauralProgramChangeOnOff". It also sets
 * the overview graphic key for each available side, and finally refreshes the commands that
 * Initialize created. Executing a command writes its checked state through the base class's
 * ModifyTrimmer.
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
   [Export(typeof(ProgramSwitchCommands), IsSingleton = false)]
   public class ProgramSwitchCommands : PushButtonsCommands
   {
      /// <summary>
      /// Per-side availability of ProgramChangeOnOff; together with HasInstrument it decides
      /// whether a side command is available.
      /// </summary>
      private readonly ObservableSideable<bool> isProgramSwitchTrimmerAvailable;
      /// <summary>
      /// Enables Synchronize. It only changes while binaural coordination is available, otherwise
      /// it keeps its last value.
      /// </summary>
      private bool canModifyBinauralProgramSwitchTrimmer;
      private readonly ObservableSideable<bool> canModifyProgramSwitchTrimmer;
      /// <summary>
      /// Starts true, so before the first Update binaural availability rests on instrument
      /// compatibility alone.
      /// </summary>
      private bool isBinauralProgramSwitchTrimmerAvailable = true;

      [ImportingFactory]
      public delegate ProgramSwitchCommands Factory();

      [ImportingConstructor]
      public ProgramSwitchCommands(Lazy<IProvideFittingSession> provideFittingSession, Lazy<ISelectionSupport> selectionSupport, Lazy<IPhoenixStringResolver> stringResolver, Lazy<ITrimmerManager> trimmerManager,
         Lazy<IUndoRedoManager> undoRedoManager, Lazy<ILocalControlsSupport> localControlsSupport)
         : base(provideFittingSession, selectionSupport, stringResolver, trimmerManager, undoRedoManager, localControlsSupport)
      {
         Behavior = LocalControlBehavior.ProgramSwitch;
         isProgramSwitchTrimmerAvailable = new ObservableSideable<bool>();
         canModifyProgramSwitchTrimmer = new ObservableSideable<bool>();
      }

      public override void Initialize()
      {
         base.Initialize();

         Left = CreateSideCommand(StrictSide.Left);
         Right = CreateSideCommand(StrictSide.Right);

         // Executing writes Synchronize's checked state to BinauralProgramChangeOnOff on every
         // available side.
         Synchronize = new UICommand(ExecuteBinauralProgramSwitch, CanExecuteBinauralProgramSwitch, 
            () => IsBinauralCoordinationAvailable)
            {
               Id = "PushButtons.BinauralProgramSwitch",
               LabelKey = "String.PushButtons.BinauralCoordination"
            };
      }

      public override void Update(Trimmer[] trimmers)
      {
         base.Update(trimmers);

         UpdateSide(StrictSide.Left, trimmers);
         UpdateSide(StrictSide.Right, trimmers);
         // Also recomputes the overview graphic keys, so it must run before the refresh calls
         // below.
         UpdateBinauralProgramSwitch(trimmers);

         Left.Refresh();
         Right.Refresh();
         Synchronize.Refresh();
      }

      protected virtual IUICommand CreateSideCommand(StrictSide side)
      {
         // For the right side the Id is "PushButtons.ProgramSwitch.Right".
         return new UICommand(() => ExecuteProgramSwitch(side), () => CanExecuteProgramSwitch(side), () => IsProgramSwitchAvailable(side))
         {
            LabelKey = DefaultCommandLabelPrefix + Behavior,
            Id = "PushButtons.ProgramSwitch." + side
         };
      }
      
      public override bool IsBinauralCoordinationAvailable
      {
         // Compatibility is fixed at Initialize, while trimmer availability follows the latest
         // Update.
         get { return BinauralCompatibleInstruments && isBinauralProgramSwitchTrimmerAvailable; }
      }

      protected virtual bool IsProgramSwitchAvailable(StrictSide side)
      {
         return HasInstrument[side] && isProgramSwitchTrimmerAvailable[side];
      }

      protected bool CanExecuteProgramSwitch(StrictSide side)
      {
         return canModifyProgramSwitchTrimmer[side];
      }

      protected void ExecuteProgramSwitch(StrictSide side)
      {
         // Writes the side command's current checked state to that side's ProgramChangeOnOff
         // trimmer.
         ModifyTrimmer("ProgramChangeOnOff", IsChecked(side), null, side);
      }

      private void UpdateSide(StrictSide side, IEnumerable<Trimmer> trimmers)
      {
         var programSwitchTrimmer = trimmers.TryGetSideTrimmer(side, "ProgramChangeOnOff");
         isProgramSwitchTrimmerAvailable[side] = programSwitchTrimmer.IsAvailable();

         // A missing trimmer leaves the checked state and writability from the previous update in
         // place.
         if (programSwitchTrimmer != null)
         {
            this[side].IsChecked = programSwitchTrimmer.ExtractTrimmerValue();
            canModifyProgramSwitchTrimmer[side] = !programSwitchTrimmer.IsReadOnly;
         }
      }

      private void UpdateBinauralProgramSwitch(Trimmer[] trimmers)
      {
         var binauralProgramSwitchTrimmer = trimmers.TryGetBinauralTrimmer("BinauralProgramChangeOnOff");
         isBinauralProgramSwitchTrimmerAvailable = binauralProgramSwitchTrimmer.IsAvailable();

         // Reading the value is guarded by availability, so the trimmer is only read when it
         // reports available.
         if (IsBinauralCoordinationAvailable)
         {
            var value = binauralProgramSwitchTrimmer.ExtractTrimmerValue();
            Synchronize.IsChecked = value;
            canModifyBinauralProgramSwitchTrimmer = !binauralProgramSwitchTrimmer.IsReadOnly;
         }

         // Sides that are not in AvailableSides keep whatever graphic key they had before.
         foreach (var side in AvailableSides)
         {
            var customOverviewItemGraphicKey = (string) null;

            // Both sides need a single push button; the program-switch check then applies to the
            // side being processed.
            if (LocalControlsSupport.Value.HasSinglePushButton(StrictSide.Left) &&
                LocalControlsSupport.Value.HasSinglePushButton(StrictSide.Right) &&
                LocalControlsSupport.Value.IsProgramSwitchEnabled(side, trimmers))
            {
               var direction = trimmers.GetPushButtonChangeDirection(side, "ControlDirectionOnOff");
               // For example, a direction of Up gives "SinglePushButtonTurn.Up".
               customOverviewItemGraphicKey = "SinglePushButtonTurn." + direction;
            }

            if (side == StrictSide.Left)
            {
               LeftGraphicKey = customOverviewItemGraphicKey;
            }
            else
            {
               RightGraphicKey = customOverviewItemGraphicKey;
            }
         }
      }

      private bool CanExecuteBinauralProgramSwitch()
      {
         return canModifyBinauralProgramSwitchTrimmer;
      }

      private void ExecuteBinauralProgramSwitch()
      {
         // The binaural path ignores the sides passed here; they only feed the undo action name.
         ModifyTrimmer("BinauralProgramChangeOnOff", Synchronize.IsChecked, null, AvailableSides.ToArray());
      }
   }
}
