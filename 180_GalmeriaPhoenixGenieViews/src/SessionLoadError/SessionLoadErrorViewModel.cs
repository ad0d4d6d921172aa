using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.SessionLoadError
{
    /// <summary>
    /// The session-load error dialogs (the module requests them with no text of their own): the title and message of
    /// the dialog's name, and Ok.
    /// </summary>
    [Export(typeof(SessionLoadErrorViewModel), IsSingleton = false)]
    public class SessionLoadErrorViewModel : ConfirmationDialogViewModelBase
    {
        private string viewName;

        [ImportingConstructor]
        public SessionLoadErrorViewModel(IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
        }

        public void Configure(string dialogViewName)
        {
            viewName = dialogViewName;
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            Commands.Add(new UICommand(() => DialogResult = true)
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Ok.Label",
            });
        }

        // The request names no header or content: the keys are the dialog's name's, e.g. "String.SessionLoadErrorView.Title".
        protected override void InitializeConfirmationContent(string headerResourceKey, string contentResourceKey, Severity severity, Func<string> headerStringResolver, Func<string> contentStringResolver, bool isTopmost, string defaultKeyCommandOnClose, IInlineBanner inlineBanner, IInlineBanner bottomInlineBanner = null)
        {
            base.InitializeConfirmationContent($"String.{viewName}.Title", $"String.{viewName}.Message", severity, headerStringResolver, contentStringResolver, isTopmost, defaultKeyCommandOnClose, inlineBanner, bottomInlineBanner);
        }
    }
}
