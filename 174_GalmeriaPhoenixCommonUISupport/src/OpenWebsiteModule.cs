/*
 * Registers an "OpenWebsite" command that opens an absolute URI through the operating system
 * shell. The command's CanExecute accepts only a string parameter that is a well-formed absolute
 * URI. The execute handler checks this again and then starts the URI as a shell process. If that
 * fails with a Win32Exception, the error is logged and the user sees a dialog with a single "Ok"
 * button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(new[] { typeof(IPhoenixModule) }, IsSingleton = true)]
    public class OpenWebsiteModule : Module, ILoggable
    {
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<ILogging<OpenWebsiteModule>> logging;

        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public OpenWebsiteModule(IModuleSupport moduleSupport, 
            Lazy<IConfirmationService> confirmationService,
            [Instance(IsOptional = true)] Lazy<ILogging<OpenWebsiteModule>> logging = null)
            : base(moduleSupport)
        {
            this.logging = logging;
            this.confirmationService = confirmationService;
        }

        public override void Initialize()
        {
            var openCommand = new PhoenixCommand(this.ExecuteOpenWebsite, CanExecuteOpenWebsite)
            {
                Id = "OpenWebsite"
            };

            this.RegisterCommand(openCommand);
        }

        private static bool CanExecuteOpenWebsite(object parameter)
        {
            string uri = parameter as string;
            // Non-string parameters become null here and are refused. So are relative strings such
            // as "index.html".
            return (!string.IsNullOrEmpty(uri)) && Uri.IsWellFormedUriString(uri, UriKind.Absolute);
        }

        private void ExecuteOpenWebsite(object parameter)
        {
            // The check is repeated because Execute can be called without consulting CanExecute
            // first.
            if (!CanExecuteOpenWebsite(parameter))
            {
                return;
            }

            var uri = (string)parameter;

            try
            {
                // UseShellExecute hands the URI to whatever program the system has registered for
                // it, instead of treating it as an executable path.
                Process.Start(new ProcessStartInfo { FileName = uri, UseShellExecute = true });
            }
            catch (Win32Exception ex)
            {
                this.Log().Error("Unable to run due to corrupted web browser.", ex);
                this.ShowCorruptedBrowserMessage();
            }
        }

        private void ShowCorruptedBrowserMessage()
        {
            // The only button's action does nothing, so the dialog just informs the user. The
            // title and message are resource keys.
            this.confirmationService.Value.RequestConfirmation(new Dictionary<string, Action>
            {
                ["Ok"] = () => { }
            },
            "String.Common.Website.UnableToOpen.Title",
            "String.Common.Website.UnableToOpen.Message");
        }
    }
}
