/*
 * Binaural noise management for pediatric settings, parameterised by a trimmer name supplied
 * through the factory delegate. It swaps in its own sorting context and undo/redo format.
 * Undo/redo entries are labelled with a per-feature header key and an On/Off button key derived
 * from the new value.
 */
using System;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Automatics;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    [Export(typeof(PediatricBinauralNoiseManagement), IsSingleton = false)]
    public class PediatricBinauralNoiseManagement : BinauralNoiseManagement
    {
        private readonly string trimmerName;

        [ImportingConstructor]
        public PediatricBinauralNoiseManagement(
            string trimmerName,
            ITrimmerBasedHierarchicalUIDataSupport trimmerBasedHierarchicalUIDataSupport,
            Lazy<IProgramInfoProvider> programInfoProvider)
            : base(trimmerBasedHierarchicalUIDataSupport, programInfoProvider)
        {
            this.trimmerName = trimmerName;
        }

        [ImportingFactory]
        public delegate PediatricBinauralNoiseManagement Factory(string trimmerName);

        protected override string SortingContext => "Automatics.BinauralNoiseManagement.Pediatric";
        protected override string UndoRedoFormatKey => "String.UndoRedo.Format(TrimmerName.TrimmerValue)";

        /// <summary>
        /// For trimmerName Foo and new value Enable this returns
        /// "String.PediatricSettings.Features.Foo.Header" and
        /// "String.PediatricSettings.Buttons.On".
        /// </summary>
        protected override string[] GetUndoRedoParameterKeys(TrimmerBasedHierarchicalUIData.ChangeData data)
        {
            const string featureNameKey = "String.PediatricSettings.Features.{0}.Header";
            var featureName = string.Format(featureNameKey, trimmerName);
            return new[] { featureName, GetValueLabelKey(data.NewValue), };
        }

        protected override string GetValueLabelKey(string value)
        {
            // The comparison is ordinal and case-sensitive: only exactly "Enable" gives On, and
            // any other string, including "enable", gives Off.
            var valueLabelKey = value.Equals("Enable", StringComparison.Ordinal)
                ? "On"
                : "Off";
            return $"String.PediatricSettings.Buttons.{valueLabelKey}";
        }
    }
}
