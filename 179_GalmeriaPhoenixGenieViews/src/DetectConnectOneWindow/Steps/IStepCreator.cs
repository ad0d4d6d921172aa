/*
 * Builds the step view models of the detect-and-connect window. Seven of the ten factory methods
 * take a continue callback along with the arguments their step contract's Configure or Setup
 * declares; the entertainment and expected-instruments-not-found steps take none, and the success
 * step takes a close callback.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.GenieViews.Utils;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    public interface IStepCreator
    {
        ISelectSettingsStepViewModel CreateSelectSettingsStep(ConnectionData connectionData, Action continueCallback);

        /// <summary>
        /// Takes a plain Action, whereas the step's Configure takes an Action of binaural conflict
        /// decisions, so the two callbacks are different delegates.
        /// </summary>
        IIncompatibleSettingsStepViewModel CreateIncompatibleSettingsStep(Incompatibility incompatibility,
            Action continueCallback);

        IIncompatibleSettingsConfirmationStepViewModel CreateIncompatibleSettingsConfirmationStep(
            Incompatibility incompatibility, Action continueCallback);

        IEntertainmentStepViewModel CreateEntertainmentStep();

        ITechnicalSettingsStepViewModel CreateTechnicalSettingsStep(Action continueCallback, string contentKey);

        IReplacementStepViewModel CreateReplacementStep(Action continueCallback,
            ObservableSideable<IInstrumentData> selection, IUICommand updateCommand, IUICommand demoFlexCommand);

        ISelectedInstrumentsConflictStepViewModel CreateSelectedInstrumentsConflictStep(
            ObservableSideable<IInstrumentData> selection, ClearAwareObservableCollection<ConnectDetectStatus> sidelessStatusList,
            IUICommand updateCommand, IUICommand demoFlexCommand, ReadOnlySideable<ConnectConflictType[]> conflicts,
            Action continueCallback);

        /// <summary>
        /// The close callback sits beside ISuccessStepViewModel.Start, which also takes a callback.
        /// </summary>
        ISuccessStepViewModel CreateSuccessStep(Action closeCallback);
        IExpectedInstrumentsNotFoundStepViewModel CreateExpectedInstrumentsNotFoundStep();
        ITelririaProgrammerStepViewModel CreateTelririaProgrammerStep(Action continueCallback);
    }
}
