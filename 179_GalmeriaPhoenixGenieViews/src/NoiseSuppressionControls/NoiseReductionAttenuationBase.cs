using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
// using Syrora.MpConfig.Contracts;
using JetBrains.Annotations;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.CommonUI.Support.Media;
// using Galmeria.Phoenix.Core.WpfWindows;
// using Galmeria.Phoenix.CoreContracts;
// using Galmeria.Phoenix.Event;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionControls
{
    /// <summary>
    /// Attenuation selector that adds step-wise increase and decrease commands on top of the shared
    /// noise suppression control. The steps are only created when ZENTATRA is off.
    /// </summary>
    public abstract class NoiseReductionAttenuationBase : NoiseSuppressionControlBase
    {
        [ImportingConstructor]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public NoiseReductionAttenuationBase(
            string undoRedoFormat,
            string labelKeyPrefix,
            bool isZentatraEnabled,
            ITrimmerBasedHierarchicalUIDataSupport trimmerBasedHierarchicalUIDataSupport,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport)
            : base(undoRedoFormat, labelKeyPrefix, isZentatraEnabled, trimmerBasedHierarchicalUIDataSupport, noiseSuppressionSupport)
        {
            CreateIncreaseDecreaseCommands();
        }

        /// <summary>
        /// The value gets the ".LastItem" label variant in two cases: it is the only possible
        /// value, or it is the last value while ZENTATRA is off and the instrument is older than
        /// generation 7.
        /// </summary>
        protected override string GetValueLabelKey(string value)
        {
            var labelId = base.GetValueLabelKey(value);
            var only = PossibleValues.Length == 1;
            var isLastItem = value == PossibleValues.Last();
            var isGen7OrLater = SelectionSupport.Value.IsSelectedHiGenerationOrLater(new System.Version(7, 0));

            // For example, with values A, B and C, ZENTATRA off and a generation 6 instrument, only C
            // gets ".LastItem". With ZENTATRA on, or on generation 7 or later, it is added only when a
            // single value exists.
            if (only || (isLastItem && !IsZentatraEnabled && !isGen7OrLater))
            {
                labelId += ".LastItem";
            }

            return labelId;
        }

        /// <summary>
        /// A trimmer change can replace Items or the selection, so the step commands must
        /// re-evaluate CanExecute after the base has rebuilt them.
        /// </summary>
        protected override void OnTrimmerChanged([NotNull] TrimmerChangedEvent eventData)
        {
            base.OnTrimmerChanged(eventData);

            RefreshCommands();
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void CreateIncreaseDecreaseCommands()
        {
            // With ZENTATRA on, both commands stay null. Every use of them must check IsZentatraEnabled
            // first.
            if (!IsZentatraEnabled)
            {
                IncreaseCommand = new UICommand(
                    () => ExecuteIncrease(),
                    () => CanExecuteIncrease())
                {
                    Id = Id + ".Increase"
                };

                DecreaseCommand = new UICommand(
                    () => ExecuteDecrease(),
                    () => CanExecuteDecrease())
                {
                    Id = Id + ".Decrease"
                };
            }
        }

        public UICommand IncreaseCommand { get; private set; }

        public UICommand DecreaseCommand { get; private set; }

        /// <summary>
        /// A step works by executing the neighbouring item's own command, so the selection and undo
        /// go through the same path as a direct click.
        /// </summary>
        private void ExecuteIncrease()
        {
            var newIndex = CurrentIndex() + 1;

            if (Items.Count > newIndex)
            {
                var command = Items[newIndex] as UICommand;
                if (command != null)
                {
                    command.Execute(null);
                }
            }
        }

        /// <summary>
        /// When SelectedItem is not in Items, CurrentIndex is -1. Increase then targets index 0,
        /// and decrease stays disabled.
        /// </summary>
        private bool CanExecuteIncrease()
        {
            return IsEnabled && CurrentIndex() + 1 < Items.Count;
        }
 
        private void ExecuteDecrease()
        {
            var newIndex = CurrentIndex() - 1;

            if (newIndex >= 0)
            {
                var command = Items[newIndex] as UICommand;
                if (command != null)
                {
                    command.Execute(null);
                }
            }
        }

        private bool CanExecuteDecrease()
        {
            return IsEnabled && CurrentIndex() > 0;
        }

        private int CurrentIndex()
        {
            return Items.IndexOf(SelectedItem);
        }

        private void RefreshCommands()
        {
            // Must follow the same ZENTATRA guard as command creation, or Refresh would hit a null
            // command.
            if (!IsZentatraEnabled)
            {
                IncreaseCommand.Refresh();
                DecreaseCommand.Refresh();
            }
        }
    }
}
