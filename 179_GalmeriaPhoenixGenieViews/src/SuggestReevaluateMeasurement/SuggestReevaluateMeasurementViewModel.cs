/*
 * View model for a confirmation dialog whose Ok command tells the session manager to use the
 * latest measured RECD for the current fitting session and then closes the dialog with a true
 * result.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.SuggestReevaluateMeasurement
{
    [Export(typeof(SuggestReevaluateMeasurementViewModel))]
    public class SuggestReevaluateMeasurementViewModel : ConfirmationDialogViewModelBase
    {
        private readonly Lazy<ISessionManager> sessionManager;
        private readonly Lazy<IFittingSupport> fittingSupport;

        [ImportingConstructor]
        public SuggestReevaluateMeasurementViewModel(Lazy<ISessionManager> sessionManager, Lazy<IFittingSupport> fittingSupport,
            IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
            this.sessionManager = sessionManager;
            this.fittingSupport = fittingSupport;
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            Commands.Add(new UICommand(ExecuteOk) { Id = "Ok", LabelKey = "String.Common.Command.Ok.Label" });
        }

        private void ExecuteOk()
        {
            // Runs before DialogResult is set, so if this call throws the dialog is not closed as
            // accepted.
            sessionManager.Value.UseLatestMeasuredRecd(fittingSupport.Value.SessionId);
            DialogResult = true;
        }
    }
}
