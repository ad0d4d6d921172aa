/*
 * Serves as the base for push-button command sets. It holds the lazily resolved services, per-side
 * instrument presence and binaural compatibility, and it turns an on/off change into trimmer
 * writes. Initialize caches instrument presence and compatibility from the current selection;
 * subclasses call it before creating their commands. ModifyTrimmer resolves concrete paths with
 * CreateTrimmerPath, opens an undo action named from the trimmer and value, and then sends one
 * trimmer per path with the value "Enable" or "Disable". Headers and labels are resolved from
 * string keys built from Behavior.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
   public abstract class PushButtonsCommands : BinauralCommand
   {
      private readonly Lazy<ITrimmerManager> trimmerManager;
      private readonly Lazy<IUndoRedoManager> undoRedoManager;

      protected PushButtonsCommands(Lazy<IProvideFittingSession> provideFittingSession, Lazy<ISelectionSupport> selectionSupport, Lazy<IPhoenixStringResolver> stringResolver, Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<ILocalControlsSupport> localControlsSupport)
      {
         ProvideFittingSession = provideFittingSession;
         SelectionSupport = selectionSupport;
         StringResolver = stringResolver;
         LocalControlsSupport = localControlsSupport;
         this.trimmerManager = trimmerManager;
         this.undoRedoManager = undoRedoManager;
         HasInstrument = new ObservableSideable<bool>();
         IsCommandAvailable = new ObservableSideable<bool>();
      }

      /// <summary>
      /// Does nothing here; subclasses override it and call it first.
      /// </summary>
      public virtual void Update(Trimmer[] trimmers)
      {}

      public virtual void Initialize()
      {
         foreach (var side in new[] { StrictSide.Left, StrictSide.Right})
         {
            // Captured only here, not in Update, so a later change of instrument needs another
            // Initialize.
            HasInstrument[side] = SelectionSupport.Value.HasInstrument(side);
         }

         // Also captured once and read by subclasses' IsBinauralCoordinationAvailable.
         BinauralCompatibleInstruments = LocalControlsSupport.Value.BinauralPbCompatibleInstruments;
      }

      public override string LeftHeader
      {
         get { return StringResolver.Value.GetString(GetHeaderKey(Behavior, StrictSide.Left)); }
      }

      public override string RightHeader
      {
         get { return StringResolver.Value.GetString(GetHeaderKey(Behavior, StrictSide.Right)); }
      }

      public LocalControlBehavior Behavior { get; protected set; }

      public virtual bool NeedsBinauralCoordinationHeader { get; set; } = true;

      protected virtual string GetHeaderKey(LocalControlBehavior behavior, StrictSide side)
      {
         // The side is ignored, so both headers share one key, for example
         // "String.PushButtons.Control.Header.Mute".
         return "String.PushButtons.Control.Header." + behavior;
      }

      protected virtual string DefaultCommandLabelPrefix
      {
         get { return "String.PushButtons.Control.Command.Label."; }
      }

      protected ObservableSideable<bool> HasInstrument { get; }

      public abstract bool IsBinauralCoordinationAvailable { get; }

      protected virtual string UndoRedoLabelPrefix
      {
         get { return "String.UndoRedo.PushButtons."; }
      }

      protected Lazy<IProvideFittingSession> ProvideFittingSession { get; }

      protected Lazy<ISelectionSupport> SelectionSupport { get; }

      protected Lazy<IPhoenixStringResolver> StringResolver { get; }

      protected Lazy<ILocalControlsSupport> LocalControlsSupport { get; }

      protected bool BinauralCompatibleInstruments { get; private set; }

      protected IEnumerable<StrictSide> AvailableSides => SelectionSupport.Value.AvailableSides;

      /// <summary>
      /// Throws if the command for the side has not been created yet, for example when called
      /// before Initialize.
      /// </summary>
      protected bool IsChecked(StrictSide side)
      {
         var property = side == StrictSide.Left ? Left : Right;
         if (property == null)
         {
               throw new InvalidOperationException("There is no command for this side");
         }

         return property.IsChecked;
      }

      protected string[] CreateTrimmerPath(string trimmerName, string                trimmerUnit = null, params StrictSide[] sides)
      {
         string path;
         // Binaural trimmer names ignore the sides entirely. Otherwise both sides give one
         // side-less device path, and exactly one side gives that side's path. No sides, or a
         // repeated single side such as Left, Left, throws.
         if (trimmerName.IsBinauralTrimmer())
         {
            path = TrimmerPath.CreateBinaural(SystemPart.Instrument, trimmerUnit ?? "Binaural", trimmerName);
         }
         else if (sides.Contains(StrictSide.Left) && sides.Contains(StrictSide.Right))
         {
            // For example, MuteOnOff with no unit and both sides builds a device path with a null
            // side under unit "LocalControl".
            path = TrimmerPath.Create(SystemPart.Device, null, trimmerUnit ?? "LocalControl", trimmerName);
         }
         else if (sides.Length == 1)
         {
            path = TrimmerPath.Create(SystemPart.Device, sides.Single(), trimmerUnit ?? "LocalControl", trimmerName);
         }
         else
         {
            throw new InvalidOperationException("Invalid sides");
         }

         // The built path is expanded by the trimmer manager into the concrete paths that are then
         // written.
         return trimmerManager.Value.QueryTrimmerPaths(ProvideFittingSession.Value.SessionId, path);
      }

      private void ModifyTrimmer(string[] paths, bool value)
      {
         var trimmers = new List<Trimmer>();
         foreach (var path in paths)
         {
            // This check runs before anything is sent, so an empty path stops the whole batch.
            if (string.IsNullOrEmpty(path))
            {
               throw new ArgumentException("Invalid trimmer path");
            }

            var trimmer = new Trimmer
            {
               Path = path, 
               Value = value ? "Enable" : "Disable"
            };

            trimmers.Add(trimmer);
         }

         // All paths are sent in one call with the same value.
         trimmerManager.Value.ModifyTrimmer(ProvideFittingSession.Value.SessionId, trimmers.ToArray());
      }

      protected void ModifyTrimmer(string trimmerName, bool value, string unit, params StrictSide[] sides)
      {
         var paths = CreateTrimmerPath(trimmerName, unit, sides);

         // For example, MuteOnOff switched on gives "String.UndoRedo.PushButtons.MuteOnOff.On",
         // which is then combined with the sides.
         var name = UndoRedoLabelPrefix + trimmerName + (value ? ".On" : ".Off");
         var actionName = UndoRedoActionHelper.GetUndoRedoActionName(name, sides);

         // The undo action is opened before the write, so the following modification comes after
         // it.
         undoRedoManager.Value.CreateUndoAction(ProvideFittingSession.Value.SessionId, actionName);

         ModifyTrimmer(paths, value);
      }
   }
}
