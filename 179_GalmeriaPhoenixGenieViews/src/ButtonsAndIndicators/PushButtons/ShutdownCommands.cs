/*
 * Shows shutdown as a display-only push-button entry. Both commands have empty actions and can
 * never execute, and binaural coordination is always unavailable. Each side's command is available
 * only when that side's instrument is rechargeable, read once in Initialize. Update is not
 * overridden, so availability does not change after Initialize.
 */
using System;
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
   [Export(typeof(ShutdownCommands), IsSingleton = false)]
   public class ShutdownCommands : PushButtonsCommands
   {
      /// <summary>
      /// Set in Initialize from the selected instruments; it decides per-side availability.
      /// </summary>
      private Sideable<bool> isRechargeable = new Sideable<bool>();

      [ImportingFactory]
      public delegate ShutdownCommands Factory();

      [ImportingConstructor]
      public ShutdownCommands(Lazy<IProvideFittingSession> provideFittingSession, Lazy<ISelectionSupport> selectionSupport, Lazy<IPhoenixStringResolver> stringResolver, Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<ILocalControlsSupport> localControlsSupport)
         : base(provideFittingSession, selectionSupport, stringResolver, trimmerManager, undoRedoManager, localControlsSupport)
      {
         Behavior = LocalControlBehavior.Shutdown;
      }

      public override string LeftHeader
      {
         get
         {
            // Both sides use the same fixed header key rather than the Behavior-based key.
            return StringResolver.Value.GetString("String.PushButtons.Overview.Header.Shutdown");
         }
      }

      public override string RightHeader
      {
         get
         {
            return StringResolver.Value.GetString("String.PushButtons.Overview.Header.Shutdown");
         }
      }

      public override bool IsBinauralCoordinationAvailable
      {
         get
         {
            return false;
         }
      }

      public override void Initialize()
      {
         base.Initialize();

         var instruments = SelectionSupport.Value.Instruments;

         isRechargeable = new Sideable<bool>
         {
            Left = InstrumentFeatures.IsRechargeable(instruments.Left),
            Right = InstrumentFeatures.IsRechargeable(instruments.Right)
         };

         Left = CreateSideCommand(StrictSide.Left);
         Right = CreateSideCommand(StrictSide.Right);

         // Synchronize is never available and cannot execute.
         Synchronize = new UICommand(() => { }, () => false, () => IsBinauralCoordinationAvailable);
      }

      private IUICommand CreateSideCommand(StrictSide side)
      {
         // The action is empty and CanExecute is always false, so only availability varies.
         return new UICommand(() => { }, () => false, () => IsShutdownAvailable(side))
         {
            LabelKey = "String.PushButtons.Overview.Header.Shutdown",
            Id = "PushButtons.Shutdown." + side,
            IsChecked = true   // Always draw the PB.
         };
      }

      private bool IsShutdownAvailable(StrictSide side)
      {
         // Reads the flags captured at Initialize, so a side without a rechargeable instrument
         // hides its command.
         return isRechargeable.Value(side);
      }
   }
}
