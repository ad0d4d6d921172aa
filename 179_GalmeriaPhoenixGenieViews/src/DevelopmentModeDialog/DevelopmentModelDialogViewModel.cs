/*
 * Supplies the development-mode dialog's view model. It keeps the base confirmation commands and
 * appends an Ok button that closes with a positive result, plus a right-aligned button that wraps
 * the command registered as SaveSupportFile. It also replaces the confirmation text with a fixed
 * title and a content string built around the given content key.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DevelopmentModeDialog
{
    [Export(new[] { typeof(DevelopmentModelDialogViewModel) }, IsSingleton = false)]
    public class DevelopmentModelDialogViewModel : ConfirmationDialogViewModelBase
    {
        [ImportingConstructor]
        public DevelopmentModelDialogViewModel(IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            Commands.Add(new UICommand(() => DialogResult = true)
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Ok.Label",
            });
            // GetCommand looks up the existing SaveSupportFile command, and the button only wraps
            // it, so what the button does is decided by that command.
            Commands.Add(new UICommand(GetCommand("SaveSupportFile"))
            {
                Id = "SaveSupportFile",
                LabelKey = "String.Common.Command.SaveSupportFile.Label",
                Alignment = ButtonAlignment.Right
            });
        }

        protected override void InitializeConfirmationContent(string headerResourceKey, string contentResourceKey, Severity severity, Func<string> headerStringResolver, Func<string> contentStringResolver, bool isTopmost, string defaultKeyCommandOnClose, IInlineBanner inlineBanner, IInlineBanner bottomInlineBanner = null)
        {
            TitleResolver = () => "Warning";
            // contentResourceKey is used directly as text and followed by a fixed line, e.g. "X"
            // yields "X<br/>Instruments have been deselected.<br/>".
            ContentResolver = () => contentResourceKey + "<br/>Instruments have been deselected.<br/>";
        }
    }
}
