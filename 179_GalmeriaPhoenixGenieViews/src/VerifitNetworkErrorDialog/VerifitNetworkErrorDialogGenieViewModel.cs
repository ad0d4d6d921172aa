/*
 * Extends the shared network error dialog view model with an ordered list of three instruction
 * text keys and makes "ConnectVerifit" the primary confirmation command. Initialize runs the base
 * setup first and then builds Instructions, so the list exists once initialization finishes.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Verifit.VerifitNetworkErrorDialog;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.VerifitNetworkErrorDialog
{
    [Export(typeof(VerifitNetworkErrorDialogGenieViewModel), IsSingleton = false)]
    public class VerifitNetworkErrorDialogGenieViewModel : VerifitNetworkErrorDialogViewModel
    {
        [ImportingConstructor]
        public VerifitNetworkErrorDialogGenieViewModel(IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IInputConverter>[] inputConverters) : base(viewModelSupport, preferenceManager, inputConverters)
        {
        }

        /// <summary>
        /// Stored through the base class backing store; the private setter is used only by
        /// InitializeInstructions, so the value changes only when Initialize runs.
        /// </summary>
        public HierarchicalUIData Instructions
        {
            get => GetBackingValue<HierarchicalUIData>();
            private set => SetBackingValue(value);
        }

        public override void Initialize()
        {
            base.Initialize();

            InitializeInstructions();
        }

        protected override void InitializeConfirmationCommands(IDictionary<string, Action> actionsMapping,
            IDictionary<string, Func<bool>> canExecutes = null,
            string primaryCommandId = null)
        {
            // Any primaryCommandId the caller passes is overwritten, so each call through this
            // override marks "ConnectVerifit" as primary; actionsMapping and canExecutes pass
            // through unchanged.
            primaryCommandId = "ConnectVerifit";
            base.InitializeConfirmationCommands(actionsMapping, canExecutes, primaryCommandId);
        }

        private void InitializeInstructions()
        {
            var hierarchicalUIData = new HierarchicalUIData();
            // The keys are added in order 1, 2, 3, and a new object is built and assigned as a
            // whole each time, replacing any earlier list.
            hierarchicalUIData.Items.AddRange(new UIDataItem[]
            {
                new UIDataItem()
                {
                    LabelKey = "String.Verifit.Confirmation.Error.Message.NetworkError.1"
                },
                new UIDataItem()
                {
                    LabelKey = "String.Verifit.Confirmation.Error.Message.NetworkError.2"
                },
                new UIDataItem()
                {
                    LabelKey = "String.Verifit.Confirmation.Error.Message.NetworkError.3"
                },
            });

            Instructions = hierarchicalUIData;
        }
    }
}
