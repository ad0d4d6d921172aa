/*
 * Presents one SoundPerception trimmer on one side as a list of selectable values, built on
 * TrimmerBasedHierarchicalUIData. The trimmer path always uses program slot P1_AC and unit
 * SoundPerception, and the other side is reached through the flipped side with synchronized
 * coupling. Initialize runs the base setup first and then reads the prescribed values for this
 * side's paths. Items are reused per value, so a value keeps the same command object across
 * rebuilds. Each value's description key says whether choosing it raises, lowers or keeps the
 * current setting.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.CommonUI.Support.Measurement;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Application.ApplicationCore;
using Coupling = Galmeria.Phoenix.CommonUI.Support.Coupling;

namespace Galmeria.Phoenix.GenieViews.SoundPerception
{
    public class SoundPerceptionSelection : TrimmerBasedHierarchicalUIData
    {
        /// <summary>
        /// One command per trimmer value, filled by CreateItem and reused whenever the same value
        /// is created again.
        /// </summary>
        private readonly IDictionary<string, UICommand> valueToItemMapping;
        private readonly string trimmerName;

        public SoundPerceptionSelection(
            string trimmerName,
            StrictSide side,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, null, side)
        {
            this.trimmerName = trimmerName;

            valueToItemMapping = new Dictionary<string, UICommand>();

            // Id is the trimmer name, so label, item and description keys all follow the pattern
            // String.SoundPerception.<trimmer name>....
            Id = trimmerName;
            LabelKey = "String.SoundPerception." + Id + ".Label";
        }

        public override void Initialize()
        {
            base.Initialize();

            // Prescribed values are fetched for every path the trimmer manager returns for this
            // side's path, after the base has initialized.
            var trimmerPaths = TrimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, Path);
            var prescribedTrimmers = TrimmerManager.Value.GetPrescribedTrimmers(FittingSupport.Value.SessionId, trimmerPaths);

            SetPrescribedValue(prescribedTrimmers);
        }

        protected override void InitializeCommands(Trimmer trimmer)
        {
            base.InitializeCommands(trimmer);

            Items.ForEach(item => { item.Refresh(); });
        }

        protected override Coupling CouplingType
        {
            get { return Coupling.Synchronized; }
        }

        protected override string OtherSidePath
        {
            // Side is expected to be set, as the constructor always passes one to the base.
            get { return CreateTrimmerPathForSide(Side!.Value.Flip()); }
        }

        public override string Path
        {
            get { return CreateTrimmerPathForSide(Side!.Value); }
        }

        protected override string UnitName
        {
            get { return "SoundPerception"; }
        }

        protected override string TrimmerName
        {
            get { return trimmerName; }
        }

        protected override string UndoRedoFormatKey
        {
            get { return "String.UndoRedo.Format(TrimmerName.TrimmerValue)"; }
        }

        protected override string GetId(string value)
        {
            return Id + "." + value;
        }

        protected override string? GetValueLabelKey(string value)
        {
            return null;
        }

        /// <summary>
        /// Compares positions in PossibleValues: a value after the current one is an increase, one
        /// before it a decrease, the same one none. Example: values a, b, c with current b give
        /// Decrease, None and Increase; a value missing from the list has index -1 and reads as
        /// Decrease.
        /// </summary>
        protected override string GetValueDescriptionKey(string value)
        {
            var indexOfValue = Array.IndexOf(PossibleValues, value);
            var indexOfCurrentValue = Array.IndexOf(PossibleValues, CurrentValue);
            var delta = indexOfValue - indexOfCurrentValue;
            var stateChange = delta == 0 ? "None" : delta > 0 ? "Increase" : "Decrease";
            return "String.SoundPerception." + GetId(stateChange) + ".Description";
        }

        /// <summary>
        /// Only a positive RelativeChange counts as an increase; zero is reported as a decrease.
        /// </summary>
        protected override string[] GetUndoRedoParameterKeys(ChangeData data)
        {
            var changeType = data.RelativeChange > 0 ? "Increase" : "Decrease";
            return new[] { LabelKey, "String.UndoRedo.SoundPerception." + GetId(changeType) };
        }

        protected override string GetGraphicKey(string? value)
        {
            return "PrescribedIcon";
        }

        /// <summary>
        /// The first item built for a value is stored. Later calls copy the fresh item's id, label,
        /// description, graphic, marker and preferred flag onto the stored item and return it, so
        /// callers keep getting the same object for each value and the new object is not used.
        /// </summary>
        protected override UICommand CreateItem(string value)
        {
            var item = base.CreateItem(value);
            if (!valueToItemMapping.TryGetValue(value, out var alreadyExistingItem))
            {
                valueToItemMapping[value] = item;
            }
            else
            {
                alreadyExistingItem.Id = item.Id;
                alreadyExistingItem.LabelKey = item.LabelKey;
                alreadyExistingItem.Description = item.Description;
                alreadyExistingItem.DescriptionKey = item.DescriptionKey;
                alreadyExistingItem.GraphicKey = item.GraphicKey;
                alreadyExistingItem.MarkerKey = item.MarkerKey;
                alreadyExistingItem.IsPreferred = item.IsPreferred;
                item = alreadyExistingItem;
            }

            return item;
        }

        private string CreateTrimmerPathForSide(StrictSide side)
        {
            return TrimmerPath.Create(SystemPart.HA, side, ProgramSlot.P1_AC, UnitName, TrimmerName);
        }

        /// <summary>
        /// Only raises a property change for Id; LabelKey is not rebuilt.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            RaisePropertyChanged(nameof(Id));
        }
    }
}
