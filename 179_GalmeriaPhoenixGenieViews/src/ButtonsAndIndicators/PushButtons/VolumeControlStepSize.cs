/*
 * Step-size setting for the volume control, bound to the binaural HP trimmer
 * VolumeControl/VolumeControlStepSize. It supplies only the path, names and string-resource keys;
 * TrimmerBasedHierarchicalUIData does the rest with them.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    [Export(typeof(VolumeControlStepSize))]
    public class VolumeControlStepSize : TrimmerBasedHierarchicalUIData
    {
        [ImportingConstructor]
        public VolumeControlStepSize(Lazy<ITrimmerManager> trimmerManager
            , Lazy<BusinessLogic.UndoRedoManager.IUndoRedoManager> undoRedoManager
            , Lazy<IProgramManager> programManager
            , Lazy<ISideCouplingManager> sideCouplingManager
            , Lazy<IEventAggregator> eventAggregator
            , Lazy<IFittingSupport> fittingSupport
            , Lazy<ISelectionSupport> selectionSupport
            , Lazy<ISortingService> sortingService)
            : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService)
        {
        }

        public override string Path =>
            TrimmerPath.CreateBinaural(BusinessLogic.SystemPart.Hp, UnitName, TrimmerName);

        protected override string UnitName => "VolumeControl";

        /// <summary>
        /// nameof makes the trimmer name equal to the class name, so renaming the class also
        /// changes the trimmer path.
        /// </summary>
        protected override string TrimmerName => nameof(VolumeControlStepSize);

        protected override string UndoRedoFormatKey => "String.UndoRedo.Format(TrimmerName.TrimmerValue)";

        /// <summary>
        /// Returns two keys, the step-size header and the label of the new value, which fill the
        /// undo/redo format key.
        /// </summary>
        protected override string[] GetUndoRedoParameterKeys(ChangeData data)
        {
            return new[] { "String.PushButtons.StepSize.Header", GetValueLabelKey(data.NewValue) };
        }

        /// <summary>
        /// The raw trimmer value becomes the key suffix, so a value "Fine" resolves to
        /// "String.PushButtons.StepSize.Fine".
        /// </summary>
        protected override string GetValueLabelKey(string value) =>
            $"String.PushButtons.StepSize.{value}";

        /// <summary>
        /// Prefixes the value with the trimmer name, so the same value "Fine" gives the id
        /// "VolumeControlStepSize.Fine".
        /// </summary>
        protected override string GetId(string value) =>
            $"{TrimmerName}.{value}";

        [ImportingFactory]
        public delegate VolumeControlStepSize Factory();
    }
}
