/*
 * Base view model for a warning-level dialog saying that measurements on some sides may be
 * inaccurate, with a second line that opens a support page. AffectedSides must be set before
 * Initialize, because Initialize builds both message lines once and the first line's text key
 * comes from that side value. A later change to AffectedSides does not rebuild Message1.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using ApplicationCoreInterface = Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit.VerifitLinkVentingAutoselection
{
    public abstract class MeasurementMayNotBeAccurateViewModelBase : ConfirmationDialogViewModelBase
    {
        protected MeasurementMayNotBeAccurateViewModelBase(IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
            Severity = ApplicationCoreInterface.Severity.Warning;
        }

        public Side AffectedSides
        {
            get { return GetBackingValue<Side>(nameof(AffectedSides)); }
            set { SetBackingValue(value, nameof(AffectedSides)); }
        }

        public override void Initialize()
        {
            base.Initialize();
            SetMessageLines();
        }

        private void SetMessageLines()
        {
            // The link target is resolved once at Initialize and captured by the Message2 action.
            var verifitSupportPage = GetLocalizedString("String.VerifitLinkVentingAutoselection.Website.Link");

            Message1 = new Message { Label = GetSideBasedString(), Level = MessageLevel.Alert };
            // The OpenWebsite command is looked up only when the message action runs, not when the
            // line is built.
            Message2 = new Message(() => GetCommand("OpenWebsite").Execute(verifitSupportPage))
            {
                LabelKey = "String.VerifitLinkVentingAutoselection.MeasurementMayNotBeAccurate.Line2",
                Level = MessageLevel.Alert
            };
        }

        private string GetSideBasedString()
        {
            // The Side value's name ends the key, so AffectedSides = Left gives
            // "String.VerifitLinkVentingAutoselection.MeasurementMayNotBeAccurate.Line1.Left".
            return GetLocalizedString($"String.VerifitLinkVentingAutoselection.MeasurementMayNotBeAccurate.Line1.{AffectedSides}");
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            Commands.Add(new UICommand(OkAction, () => true) { Id = "Ok", LabelKey = "String.Common.Command.Ok.Label" });
        }

        /// <summary>
        /// Empty body: the Ok command adds no work of its own here.
        /// </summary>
        private void OkAction()
        { }

        public Message Message1 { get; private set; }
        public Message Message2 { get; private set; }
    }
}
