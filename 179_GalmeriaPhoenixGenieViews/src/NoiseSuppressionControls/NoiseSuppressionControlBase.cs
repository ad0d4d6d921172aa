/*
 * Shared base for noise suppression selectors, each bound to one trimmer in the "NoiseSuppression"
 * unit. The constructor derives Id and LabelKey from the virtual TrimmerName. Initialize asks the
 * trimmer manager for the supported paths, reads their prescribed values, checks the item matching
 * the selection and sets the description. Value labels and descriptions come from
 * INoiseSuppressionSupport, and the possible values are sorted by a context built from the trimmer
 * name. Undo action names are built from a format string.
 */
using System;
using System.Linq;
using System.Windows;
using JetBrains.Annotations;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.CommonResources;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.CoreContracts;
// using Galmeria.Phoenix.Event;
// using Galmeria.Phoenix.UxServices.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionControls
{
    public abstract class NoiseSuppressionControlBase : TrimmerBasedHierarchicalUIData
    {
        /// <summary>
        /// Composite format in which {0} is the trimmer name and {1} the new value.
        /// </summary>
        private readonly string undoRedoFormat;

        protected string LabelKeyPrefix { get; private set; }

        protected bool IsZentatraEnabled { get; private set; }

        protected Lazy<INoiseSuppressionSupport> NoiseSuppressionSupport { get; private set; }

        [ImportingConstructor]
        public NoiseSuppressionControlBase(
            string undoRedoFormat,
            string labelKeyPrefix,
            bool isZentatraEnabled,
            ITrimmerBasedHierarchicalUIDataSupport trimmerBasedHierarchicalUIDataSupport,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport)
            : base(trimmerBasedHierarchicalUIDataSupport)
        {
            NoiseSuppressionSupport = noiseSuppressionSupport;
            this.undoRedoFormat = undoRedoFormat;
            LabelKeyPrefix = labelKeyPrefix;
            IsZentatraEnabled = isZentatraEnabled;
            // With prefix "P" and trimmer "T", this gives "P.T.Label". It calls the virtual
            // TrimmerName during construction.
            LabelKey = LabelKeyPrefix + "." + TrimmerName + ".Label";
            Id = TrimmerName;
        }

        public override void Initialize()
        {
            base.Initialize();

            // The supported paths for this control's Path feed the prescribed-value lookup on the
            // next line.
            var supportedTrimmerPaths = TrimmerManager.Value.QueryTrimmerPaths(FittingSupport.Value.SessionId, Path);
            var prescribedTrimmers = TrimmerManager.Value.GetPrescribedTrimmers(FittingSupport.Value.SessionId, supportedTrimmerPaths);
            SetPrescribedValue(prescribedTrimmers);

            // Every item must be a UICommand for this cast to succeed. Only the item whose Id
            // matches the selection stays checked.
            Items.Cast<UICommand>().ForEach(item => item.IsChecked = item.Id == SelectedItem?.Id);

            // With one item or none, there is no choice to describe, so DescriptionKey is null.
            DescriptionKey = Items.Count() > 1 ? LabelKeyPrefix + "." + TrimmerName + ".Description" : null;
        }

        public override string Path
        {
            get
            {
                return TrimmerPath.CreateBinaural(null, unitName: UnitName, trimmerName: TrimmerName);
            }
        }

        protected override string UnitName
        {
            get
            {
                return "NoiseSuppression";
            }
        }

        protected override string UndoRedoFormatKey
        {
            get
            {
                return undoRedoFormat;
            }
        }

        protected override void CreateUndoAction(string trimmerPath, ChangeData data, StrictSide[] sides)
        {
            // The action name uses all available sides from the selection, not the sides argument.
            var availableSides = SelectionSupport.Value.AvailableSides.ToArray();
            var actionName = UndoRedoActionHelper.GetUndoRedoActionName(GetTrimmerId(data.NewValue), availableSides);
            UndoRedoManager.Value.CreateUndoAction(FittingSupport.Value.SessionId, actionName);
        }

        protected override string GetId(string value)
        {
            return TrimmerName + "." + value;
        }

        protected override string GetValueLabelKey(string value)
        {
            return NoiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey(LabelKeyPrefix, TrimmerName + "." + value, "Label");
        }

        protected override string GetValueDescriptionKey(string value)
        {
            return NoiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey(LabelKeyPrefix, TrimmerName, "Description");
        }

        protected virtual string GetTrimmerId(string newValue)
        {
            // For example, format "Undo.{0}.{1}" with trimmer "T" and value "High" gives
            // "Undo.T.High". The invariant culture keeps it the same in every locale.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, UndoRedoFormatKey, TrimmerName, newValue);
        }

        protected override string SortingContext
        {
            get { return "NoiseSuppression." + TrimmerName; }
        }

        protected override string GetGraphicKey(string value)
        {
            // Only the prescribed value's item gets an icon.
            return GetId(value) == PrescribedId ? "PrescribedIcon" : null;
        }

        protected override string[] GetPossibleValues(string[] possibleValues)
        {
            // Sorts by the context plus ".Values", using each value as its own sort key.
            return SortingService.Value.Sort(SortingContext + ".Values", possibleValues, value => value).ToArray();
        }
    }
}
