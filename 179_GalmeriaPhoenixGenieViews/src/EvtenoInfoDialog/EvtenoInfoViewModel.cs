/*
 * Drives a modal dialog that shows an Evteno status at high severity and offers a single Ok
 * command, which accepts the dialog and then runs "To_Shutdown". EvtenoInfoModule creates it
 * through its view factory and calls Configure with the last EvtenoInfo taken from an
 * EvtenoStatusEvent. Severity and EvtenoStatus are kept in the base class's backing values.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.EvtenoInfoDialog
{
    /// <summary>
    /// Represents the view model for the EvtenoInfo dialog.
    /// </summary>
    [Export(typeof(EvtenoInfoViewModel), IsSingleton = false)]
    public class EvtenoInfoViewModel : PhoenixViewModelBase
    {
        [ImportingConstructor]
        public EvtenoInfoViewModel(IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
        }

        public Severity Severity
        {
            get { return GetBackingValue<Severity>(); }
            set { SetBackingValue(value); }
        }

        public EvtenoStatus EvtenoStatus
        {
            get { return GetBackingValue<EvtenoStatus>(); }
            set { SetBackingValue(value); }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Set on every initialization, whatever status is later passed to Configure.
            Severity = Severity.High;

        }

        public void Configure(EvtenoInfo evtenoInfo)
        {
            // If no EvtenoStatusEvent has reached EvtenoInfoModule before the dialog is created,
            // the module passes null here and this throws.
            if (evtenoInfo == null)
            {
                throw new ArgumentNullException("evtenoInfo");
            }
            EvtenoStatus = evtenoInfo.EvtenoStatus;
        }

        /// <summary>
        /// Adds the commands.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();
            Commands.Add(new UICommand(ExecuteOk)
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Ok.Label",
            });
        }

        protected virtual void ExecuteOk()
        {
            this.DialogResult = true;
            this.ExecuteCommand("To_Shutdown");
        }
    }
}
