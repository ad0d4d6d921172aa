/*
 * Builds each view model used as a step in the one-window detect-connect flow. Every factory is
 * injected once through the constructor. Each Create method calls the matching factory, applies
 * any per-step data through Configure or Setup, and calls Initialize before returning the view
 * model. The success step is the exception in one respect: it is started only after Initialize.
 * Beyond its factories the creator keeps no state.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    /// <summary>
    /// Creator for one window steps.
    /// </summary>
    [Export(typeof(IStepCreator), IsSingleton = false)]
    public class StepCreator : IStepCreator
    {
        /// <summary>
        /// Factory delegates, each called once per Create. Some take the continue callback, and the
        /// technical one also takes a content key; the rest take no arguments.
        /// </summary>
        private readonly SelectSettingsStepViewModel.Factory selectSettingsStepViewModelFactory;
        private readonly IncompatibleSettingsStepViewModel.Factory incompatibleSettingsStepFactory;
        private readonly IncompatibleSettingsConfirmationStepViewModel.Factory incompatibleSettingsConfirmationStepFactory;
        private readonly EntertainmentStepViewModel.Factory entertainmentStepViewModelFactory;
        private readonly TechnicalSettingsStepViewModel.Factory technicalSettingsStepViewModelFactory;
        private readonly ReplacementStepViewModel.Factory replacementStepViewModelFactory;
        private readonly SelectedInstrumentsConflictStepViewModel.Factory selectedInstrumentsConflictStepViewModelFactory;
        private readonly SuccessStepViewModel.Factory successStepViewModelFactory;
        private readonly ExpectedInstrumentsNotFoundStepViewModel.Factory expectedInstrumentsNotFoundStepViewModelFactory;
        private readonly TelririaProgrammerStepViewModel.Factory telririaProgrammerStepViewModelFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="StepCreator"/> class.
        /// </summary>
        /// <param name="selectSettingsStepViewModelFactory">View model factory for <see cref="SelectSettingsStepViewModel"/>.</param>
        /// <param name="incompatibleSettingsStepFactory">View model factory for <see cref="IncompatibleSettingsStepViewModel"/>.</param>
        /// <param name="incompatibleSettingsConfirmationStepFactory">View model factory for <see cref="IncompatibleSettingsConfirmationStepViewModel"/>.</param>
        /// <param name="entertainmentStepViewModelFactory">View model factory for <see cref="EntertainmentStepViewModel"/>.</param>
        /// <param name="technicalSettingsStepViewModelFactory">View model factory for <see cref="TechnicalSettingsStepViewModel"/>.</param>
        /// <param name="replacementStepViewModelFactory">View model factory for <see cref="ReplacementStepViewModel"/>.</param>
        /// <param name="selectedInstrumentsConflictStepViewModelFactory">View model factory for <see cref="SelectedInstrumentsConflictStepViewModel"/>.</param>
        /// <param name="successStepViewModelFactory">View model factory for <see cref="SuccessStepViewModel"/>.</param>
        /// <param name="expectedInstrumentsNotFoundStepViewModelFactory">View model factory for <see cref="ExpectedInstrumentsNotFoundStepViewModel"/>.</param>
        /// <param name="telririaProgrammerStepViewModelFactory">View model factory for <see cref="TelririaProgrammerStepViewModel"/>.</param>
        [ImportingConstructor]
        public StepCreator(
            SelectSettingsStepViewModel.Factory selectSettingsStepViewModelFactory,
            IncompatibleSettingsStepViewModel.Factory incompatibleSettingsStepFactory,
            IncompatibleSettingsConfirmationStepViewModel.Factory incompatibleSettingsConfirmationStepFactory,
            EntertainmentStepViewModel.Factory entertainmentStepViewModelFactory,
            TechnicalSettingsStepViewModel.Factory technicalSettingsStepViewModelFactory,
            ReplacementStepViewModel.Factory replacementStepViewModelFactory,
            SelectedInstrumentsConflictStepViewModel.Factory selectedInstrumentsConflictStepViewModelFactory,
            SuccessStepViewModel.Factory successStepViewModelFactory,
            ExpectedInstrumentsNotFoundStepViewModel.Factory expectedInstrumentsNotFoundStepViewModelFactory,
            TelririaProgrammerStepViewModel.Factory telririaProgrammerStepViewModelFactory)
        {
            // Stored as given; a factory is invoked only when its Create method runs.
            this.selectSettingsStepViewModelFactory = selectSettingsStepViewModelFactory;
            this.incompatibleSettingsStepFactory = incompatibleSettingsStepFactory;
            this.incompatibleSettingsConfirmationStepFactory = incompatibleSettingsConfirmationStepFactory;
            this.entertainmentStepViewModelFactory = entertainmentStepViewModelFactory;
            this.technicalSettingsStepViewModelFactory = technicalSettingsStepViewModelFactory;
            this.replacementStepViewModelFactory = replacementStepViewModelFactory;
            this.selectedInstrumentsConflictStepViewModelFactory = selectedInstrumentsConflictStepViewModelFactory;
            this.successStepViewModelFactory = successStepViewModelFactory;
            this.expectedInstrumentsNotFoundStepViewModelFactory = expectedInstrumentsNotFoundStepViewModelFactory;
            this.telririaProgrammerStepViewModelFactory = telririaProgrammerStepViewModelFactory;
        }

        /// <inheritdoc />
        public ISelectSettingsStepViewModel CreateSelectSettingsStep(ConnectionData connectionData, Action continueCallback)
        {
            // The callback goes to the factory, while the connection data is applied afterwards
            // through Configure.
            var stepViewModel = this.selectSettingsStepViewModelFactory(continueCallback);

            stepViewModel.Configure(connectionData);

            // Initialize follows Configure, so the view model is already configured when it is
            // initialized and returned.
            stepViewModel.Initialize();

            return stepViewModel;
        }

        /// <inheritdoc />
        public IIncompatibleSettingsStepViewModel CreateIncompatibleSettingsStep(Incompatibility incompatibility, Action continueCallback)
        {
            var stepViewModel = this.incompatibleSettingsStepFactory(continueCallback);

            // The second Configure argument is a lambda that discards its parameter, so whatever
            // that callback reports is ignored by this creator.
            stepViewModel.Configure(incompatibility, _ => { });

            stepViewModel.Initialize();

            return stepViewModel;
        }

        /// <inheritdoc />
        public IIncompatibleSettingsConfirmationStepViewModel CreateIncompatibleSettingsConfirmationStep(Incompatibility incompatibility, Action continueCallback)
        {
            // Unlike the incompatible-settings step, Configure here takes only the incompatibility
            // and no extra callback.
            var stepViewModel = this.incompatibleSettingsConfirmationStepFactory(continueCallback);

            stepViewModel.Configure(incompatibility);

            stepViewModel.Initialize();

            return stepViewModel;
        }

        /// <inheritdoc />
        public IEntertainmentStepViewModel CreateEntertainmentStep()
        {
            // No callback and no data; the factory result is only initialized.
            var stepViewModel = this.entertainmentStepViewModelFactory();

            stepViewModel.Initialize();

            return stepViewModel;
        }

        /// <inheritdoc />
        public ITelririaProgrammerStepViewModel CreateTelririaProgrammerStep(Action continueCallback)
        {
            // The continue callback is the only input.
            var stepViewModel = this.telririaProgrammerStepViewModelFactory(continueCallback);

            stepViewModel.Initialize();

            return stepViewModel;
        }

        /// <inheritdoc />
        public ITechnicalSettingsStepViewModel CreateTechnicalSettingsStep(Action continueCallback, string contentKey)
        {
            // The content key goes through the factory together with the callback.
            // TechnicalSettingsStepViewModel stores it and builds its single level-1 content
            // message only in Initialize, so ContentMessageLines is set by the Initialize call
            // that follows.
            var stepViewModel = this.technicalSettingsStepViewModelFactory(continueCallback, contentKey);

            stepViewModel.Initialize();

            return stepViewModel;
        }

        /// <inheritdoc />
        public IReplacementStepViewModel CreateReplacementStep(Action continueCallback, ObservableSideable<IInstrumentData> selection, IUICommand updateCommand, IUICommand demoFlexCommand)
        {
            // The selection and the update and demo-flex commands are applied through Configure
            // after construction, not through the factory.
            var stepViewModel = this.replacementStepViewModelFactory(continueCallback);

            stepViewModel.Configure(selection, updateCommand, demoFlexCommand);

            stepViewModel.Initialize();

            return stepViewModel;
        }

        /// <inheritdoc />
        public ISelectedInstrumentsConflictStepViewModel CreateSelectedInstrumentsConflictStep(
            ObservableSideable<IInstrumentData> selection,
            ClearAwareObservableCollection<ConnectDetectStatus> sidelessStatusList,
            IUICommand updateCommand,
            IUICommand demoFlexCommand,
            ReadOnlySideable<ConnectConflictType[]> conflicts,
            Action continueCallback)
        {
            // This factory takes no arguments, so every input, including the continue callback,
            // goes through Setup.
            var stepViewModel = this.selectedInstrumentsConflictStepViewModelFactory();

            // Here the conflicts arrive as non-nullable arrays per side, unlike the nullable
            // conflict arrays the notifications accept.
            stepViewModel.Setup(selection, sidelessStatusList, updateCommand, demoFlexCommand, conflicts, continueCallback);

            // Initialize follows Setup, matching the configure-then-initialize order of the other
            // steps.
            stepViewModel.Initialize();

            return stepViewModel;
        }

        /// <inheritdoc />
        public ISuccessStepViewModel CreateSuccessStep(Action closeCallback)
        {
            // Gives a new success view model on each call, since that view model is exported as
            // non-singleton.
            var stepViewModel = this.successStepViewModelFactory();

            // Initialize runs before Start, and Start sets the countdown and starts the timer. The
            // step therefore begins counting down as soon as this method returns.
            stepViewModel.Initialize();

            // Start stores the close callback, sets the countdown to three and starts a one-second
            // timer. The callback then runs when the user presses Close or when the count reaches
            // zero.
            stepViewModel.Start(closeCallback);

            return stepViewModel;
        }

        /// <inheritdoc />
        public IExpectedInstrumentsNotFoundStepViewModel CreateExpectedInstrumentsNotFoundStep()
        {
            // No inputs; the step is only initialized.
            var stepViewModel = this.expectedInstrumentsNotFoundStepViewModelFactory();

            stepViewModel.Initialize();

            return stepViewModel;
        }
    }
}
