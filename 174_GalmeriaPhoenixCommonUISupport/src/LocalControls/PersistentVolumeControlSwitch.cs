/*
 * Toggle command for the binaural PersistentVolumeControlOnOff trimmer in the system
 * EndUserSettings unit, with on value "Enable" and off value "Disable". TrimmerBasedToggleCommand
 * does the toggling; this class supplies the trimmer name, path, ids, label keys and undo/redo
 * text. useUndoRedoLabelKey chooses between two forms of undo/redo text.
 */
namespace Galmeria.Phoenix.CommonUI.Support.LocalControls
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;

    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Not a singleton: each Factory call builds a new instance with its own flag.
    /// </summary>
    [Export(typeof(PersistentVolumeControlSwitch), IsSingleton = false)]
    public class PersistentVolumeControlSwitch : TrimmerBasedToggleCommand
    {
        private readonly bool useUndoRedoLabelKey;

        [ImportingConstructor]
        public PersistentVolumeControlSwitch(
            bool useUndoRedoLabelKey,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
        {
            this.useUndoRedoLabelKey = useUndoRedoLabelKey;
            this.DescriptionKey = "String.PersistentVolumeControl.Command.Description";
            this.ToggleCommand.LabelKey = "String.PersistentVolumeControl.Command.Label";
        }

        /// <summary>
        /// Callers give only the flag; composition supplies the other constructor services.
        /// </summary>
        [ImportingFactory]
        public delegate PersistentVolumeControlSwitch Factory(bool useUndoRedoLabelKey);

        protected override string TrimmerName => "PersistentVolumeControlOnOff";

        protected override string UnitName => "EndUserSettings";

        public override string Path => TrimmerPath.CreateBinaural(SystemPart.PhoenixSystem, this.UnitName, this.TrimmerName);

        protected override string UndoRedoFormatKey => "String.UndoRedo.PersistentVolumeControl.Format(TrimmerName.TrimmerValue)";

        /// <summary>
        /// With the flag set, only the value label key is returned and the label comes through
        /// UndoRedoLabelKey; otherwise UndoRedoLabelKey is null and the label key is the first
        /// parameter, so enabling gives "String.UndoRedo.PersistentVolumeControl.Label" and
        /// "String.PersistentVolumeControl.Command.Enable".
        /// </summary>
        protected override string[] GetUndoRedoParameterKeys(ChangeData data)
        {
            if (this.useUndoRedoLabelKey)
            {
                return new[] { this.GetValueLabelKey(data.NewValue) };
            }

            return new[] { "String.UndoRedo.PersistentVolumeControl.Label", this.GetValueLabelKey(data.NewValue) };
        }

        protected override string GetValueLabelKey(string value)
        {
            return "String.PersistentVolumeControl.Command." + value;            
        }

        protected override string UndoRedoLabelKey => this.useUndoRedoLabelKey ? "String.UndoRedo.PersistentVolumeControl.Label" : null;

        /// <summary>
        /// For example "PersistentVolumeControlOnOff.Enable" for the on value.
        /// </summary>
        protected override string GetId(string value)
        {
            return this.TrimmerName + "." + value;
        }

        protected override string OnValue => "Enable";

        protected override string OffValue => "Disable";
    }
}
