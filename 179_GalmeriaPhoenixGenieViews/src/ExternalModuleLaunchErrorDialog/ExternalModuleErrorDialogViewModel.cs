/*
 * Drives a confirmation dialog that lists fixed communication-error message lines and offers a
 * single Ok command that sets a positive dialog result. Initialize runs the base setup before
 * filling the lines, and AddCommands appends Ok after the base commands.
 */
using System;
using System.Windows;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ExternalModuleLaunchErrorDialog
{
    [ZENTATRAObsolete(@"Dialog which uses this VM (and related view) was changed to be a standard dialog instead a custom with separate view. See RemLauncherViewModel")]
    [Export(typeof(ExternalModuleErrorDialogViewModel), IsSingleton = false)]
    public class ExternalModuleErrorDialogViewModel : ConfirmationDialogViewModelBase
    {
        [ImportingConstructor]
        public ExternalModuleErrorDialogViewModel(IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
        }

        /// <summary>
        /// Starts empty and is only appended to, so each Initialize call adds another three lines.
        /// </summary>
        public UICollection<Message> MessageLines { get; } = new();

        public override void Initialize()
        {
            base.Initialize();
            SetMessageLines();
        }

        private void SetMessageLines()
        {
            // Level marks the paragraph as 1 and the two points under it as 2.
            MessageLines.AddRange(new Message[]
            {
                new() { LabelKey = "String.RemLaunch.Confirmation.CommunicationError.Message.Error.Paragraph2", Level = 1 },
                new() { LabelKey = "String.RemLaunch.Confirmation.CommunicationError.Message.Error.Point1", Level = 2 },
                new() { LabelKey = "String.RemLaunch.Confirmation.CommunicationError.Message.Error.Point2", Level = 2 }
            });
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            // The can-execute delegate returns true, so Ok is always enabled.
            Commands.Add(new UICommand(OkAction,
            () =>
            {
                return true;
            })
            { Id = @"Ok", LabelKey = @"String.Common.Command.Ok.Label" });
        }

        private void OkAction()
        {
            // A true result reports the dialog as confirmed to its caller.
            DialogResult = true;
        }
    }
}
