/*
 * Backs the software-version-expired dialog. Initialize chooses a restart message by whether the
 * current session is standalone, and AddCommands adds one OK button that runs the shared "To_End"
 * command.
 */
namespace Galmeria.Phoenix.GenieViews.SoftwareVersionExpired
{
    using System;

    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// ViewModel holding ui elements for SoftwareVersionExpired view
    /// </summary>
    [Export(typeof(SoftwareVersionExpiredViewModel), IsSingleton = false)]
    public class SoftwareVersionExpiredViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// Lazy and read only in Initialize, to get the current session id.
        /// </summary>
        private readonly Lazy<IFittingSupport> fittingSupport;

        [ImportingConstructor]
        public SoftwareVersionExpiredViewModel(Lazy<IFittingSupport> fittingSupport, IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.fittingSupport = fittingSupport;
        }

        public string RestartMessage { get; private set; }

        public IUICommand CancelCommand { get; private set; }

        public override void Initialize()
        {
            base.Initialize();

            // The "IsStandalone" condition is evaluated for the current fitting session's id.
            var standalone = this.EvaluateCondition("IsStandalone", this.fittingSupport.Value.SessionId);

            // Picks one of two resource keys and resolves it to display text with GetString; the
            // setter is private, so only this method sets it.
            this.RestartMessage = (standalone ? "String.SoftwareVersionExpired.RestartStandaloneMessage" : "String.SoftwareVersionExpired.RestartOfficeSystemMessage").GetString();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Wraps the shared "To_End" command and presents it with Id "Ok" and the common OK
            // label.
            this.CancelCommand = new UICommand(this.GetCommand("To_End"))
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Ok.Label"
            };
            // Added after the base commands, so it appears alongside whatever the base class
            // registered.
            this.Commands.Add(this.CancelCommand);
        }
    }
}
