/*
 * Builds the save, email and print UI commands for PDF output, each around a PDF source supplied
 * by the caller. The injected pdfFileLogic performs the actual save and mail hand-off, and its
 * ResourcePrefix selects the label and error strings. Save and email name the file after the
 * current client and the creation date of the active session, or the current time when no session
 * is active. Both generate the PDF while a wait indicator is shown. The generation and hand-off
 * steps of every action run inside HandleException, which logs a failure and shows an error dialog
 * instead of letting it escape. Email first checks the registry for a configured mail client.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.Composition;
// using Syncfusion.Pdf;

namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    [Export(typeof(PdfCommands), IsSingleton = false)]
    public sealed class PdfCommands : ILoggable
    {
        private readonly IPdfFileLogic pdfFileLogic;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IWaitIndicator> indicatorModule;
        private readonly Lazy<IOfficeSessionManager> sessionManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IOfficeClientManager> clientManager;
        private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;
        private readonly Lazy<IPdfFileSupport> pdfFileSupport;
        private readonly Lazy<ILogging<PdfCommands>> logging;

        [ImportingConstructor]
        public PdfCommands(
            IPdfFileLogic pdfFileLogic,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IWaitIndicator> indicatorModule,
            Lazy<IOfficeSessionManager> sessionManager, 
            Lazy<IConfirmationService> confirmationService, 
            Lazy<IOfficeClientManager> clientManager, 
            Lazy<IPhoenixStringResolver> phoenixStringResolver, 
            Lazy<IPdfFileSupport> pdfFileSupport, 
            [Instance(IsOptional = true)] Lazy<ILogging<PdfCommands>> logging = null)
        {
            this.logging = logging;
            this.fittingSupport = fittingSupport;
            this.indicatorModule = indicatorModule;
            this.sessionManager = sessionManager;
            this.confirmationService = confirmationService;
            this.clientManager = clientManager;
            this.phoenixStringResolver = phoenixStringResolver;
            this.pdfFileSupport = pdfFileSupport;
            this.pdfFileLogic = pdfFileLogic;
        }

        /// <summary>
        /// Null when no logger was imported, because the constructor parameter is optional.
        /// </summary>
        public ILogging Logging => logging?.Value;

        private DateTime GetCurrentSessionDate()
        {
            var cm = sessionManager.Value;
            var sessionSummary = cm.LoadClientSessionSummary(fittingSupport.Value.ClientId);
            var sessionId = sessionSummary.ActiveSessionId;
            // Falls back to DateTime.Now when the client has no active session.
            return sessionId != (OfficeSessionId)null ? cm.LoadSession(sessionId).Summary.CreationDate : DateTime.Now;
        }

        private string GetSuggestedFilename()
        {
            var client = clientManager.Value.LoadClient(fittingSupport.Value.ClientId);
            // Produces LastName_FirstName_dd.MM.yyyy.pdf. The invariant culture keeps the name
            // independent of user regional settings.
            return string.Format(CultureInfo.InvariantCulture, "{0}_{1}_{2:dd.MM.yyyy}.pdf", 
                client.Summary.LastName, client.Summary.FirstName, GetCurrentSessionDate());
        }

        /// <summary>
        /// The exception is swallowed after logging and the error dialog, so callers learn of
        /// failure only through side effects such as SavePdf's result flag. finallyAction runs
        /// whether fAction succeeded or not.
        /// </summary>
        private void HandleException(Action fAction, string contentFormatKey, Action finallyAction = null)
        {
            try
            {
                fAction.Invoke();
            }
            catch (Exception e)
            {
                this.Log().Error(e.Message, e);
                ShowException(e, contentFormatKey);
            }
            finally
            {
                finallyAction?.Invoke();
            }
        }

        private void ShowException(Exception e, string contentFormatKey)
        {
            // Single do-nothing Ok button. The message key is built as
            // "<prefix>.<contentFormatKey>.Format(ErrorMessage)" and the exception message fills
            // placeholder {0}; for example, contentFormatKey SavePdfError reads
            // "<prefix>.SavePdfError.Format(ErrorMessage)".
            confirmationService.Value.RequestConfirmation(new Dictionary<string, Action>
            {
                {"Ok", () => { }}
            }, () =>
            {
                return phoenixStringResolver.Value.GetString($"{pdfFileLogic.ResourcePrefix}.Error.Title");
            }, () =>
            {
                return string.Format(CultureInfo.InvariantCulture,
                    phoenixStringResolver.Value.GetString($"{pdfFileLogic.ResourcePrefix}.{contentFormatKey}.Format(ErrorMessage)"),
                    e.Message);
            },
            Severity.Error);
        }

        private bool SavePdf(Func<byte[]> pdfGetter)
        {
            // Stays false if an exception is handled, so a failed save reports failure to the
            // caller; only pdfFileLogic.SavePdf sets the result.
            bool result = false;
            HandleException(() =>
            {
                // Computed inside HandleException, so a failed client or session lookup also shows
                // the save error dialog.
                string suggestedFileName = GetSuggestedFilename();
                byte[] pdf;
                // The indicator covers only PDF generation; it is disposed before
                // pdfFileLogic.SavePdf runs.
                using (indicatorModule.Value.ShowIndicator())
                {
                    pdf = pdfGetter();
                }

                result = pdfFileLogic.SavePdf(pdf, suggestedFileName);
            }, "SavePdfError");

            return result;
        }

        private void EmailPdf(Func<byte[]> pdfGetter)
        {
            // Without a registered mail client, a fixed error dialog is shown and no PDF is
            // generated.
            if (!HasMailClient())
            {
                confirmationService.Value.RequestConfirmation(new Dictionary<string, Action>
                {
                    { "Ok", () => { } }
                }, () =>
                {
                    return phoenixStringResolver.Value.GetString("String.PrintFunctionsConfiguration.Error.Title");
                }, () =>
                {
                    return phoenixStringResolver.Value.GetString("String.PrintFunctionsConfiguration.Error.NoMailClient");
                },
                Severity.Error);

                return;
            }

            // These lookups run outside HandleException, so their failures propagate to the
            // command's caller instead of producing the mail error dialog. The loaded client's
            // Email is the address passed to pdfFileLogic.EmailPdf.
            var office = clientManager.Value.LoadClient(fittingSupport.Value.ClientId);
            var attachmentName = GetSuggestedFilename();
            var emailAddress = office.Email;
            var currentSessionTime = GetCurrentSessionDate();
            HandleException(() =>
            {
                byte[] pdf;
                using (indicatorModule.Value.ShowIndicator())
                {
                    pdf = pdfGetter();
                }

                pdfFileLogic.EmailPdf(pdf, attachmentName, emailAddress, currentSessionTime);
            }, 
            "MailPdfError");
        }

        /// <summary>
        /// Reads the default value of HKCU\SOFTWARE\Clients\Mail as a client name and accepts it if
        /// a subkey of that name exists there. Otherwise it tries that name under HKLM, then HKLM's
        /// own default value. A SecurityException is logged as a warning and treated as no client;
        /// other exceptions propagate.
        /// </summary>
        private bool HasMailClient()
        {
            try
            {
                string s;
                using (var rkUser = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Clients\Mail", writable: false))
                {
                    s = rkUser?.GetValue(null) as string;

                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        using (var subkey = rkUser.OpenSubKey(s))
                        {
                            if (subkey != null)
                                return true;
                        }
                    }
                }

                using (var rkMachine = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\Mail", writable: false))
                {
                    // A missing HKLM key returns false, even when HKCU named a client without a
                    // matching subkey.
                    if (rkMachine == null)
                        return false;

                    // The name read from HKCU, if any, is looked up under HKLM before HKLM's own
                    // default name.
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        using (var subkey = rkMachine.OpenSubKey(s))
                        {
                            if (subkey != null)
                                return true;
                        }
                    }

                    s = rkMachine.GetValue(null) as string;

                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        using (var subkey = rkMachine.OpenSubKey(s))
                        {
                            if (subkey != null)
                                return true;
                        }
                    }
                }
            }
            catch (System.Security.SecurityException e)
            {
                this.Log().Warn("No permission to read registry!", e);
            }

            return false;
        }

        private string CreateLabelKey(string subKey)
        {
            // For example, SavePdf becomes "<prefix>.Command.SavePdf.Label".
            return string.Format(CultureInfo.CurrentCulture, "{0}.Command.{1}.Label", pdfFileLogic.ResourcePrefix, subKey);
        }

        [ImportingFactory]
        public delegate PdfCommands Factory(IPdfFileLogic pdfFileLogic);

        /// <summary>
        /// Generation and printing are both delegated to pdfFileSupport with the task; unlike save
        /// and email, no wait indicator or file name is set up here.
        /// </summary>
        private void PrintPdf(IPdfGenerationTask generationTask, PageOrientation defaultPageOrientation)
        {
            HandleException(() =>
            {
                pdfFileSupport.Value.PrintPdf(generationTask, defaultPageOrientation);
            }, "PrintPdfError");
        }

        public UICommand GetSavePdfCommand(Func<byte[]> pdfGetter, Func<bool> canExecute = null, Action successAction = null)
        {
            return new UICommand(() =>
                {
                    // successAction runs only when no exception occurred and pdfFileLogic.SavePdf
                    // returned true.
                    if (SavePdf(pdfGetter))
                        successAction?.Invoke();
                },
                canExecute)
            {
                Id = "SavePDF",
                LabelKey = CreateLabelKey("SavePdf")
            };
        }

        public UICommand GetEmailPdfCommand(Func<byte[]> pdfGetter, Func<bool> canExecute = null, Action extraAction = null)
        {
            return new UICommand(() =>
            {
                EmailPdf(pdfGetter);
                // Runs whenever EmailPdf returns normally, including after the no-mail-client
                // dialog or a handled error.
                extraAction?.Invoke();
            },
            canExecute)
            {
                Id = "Send",
                LabelKey = CreateLabelKey("SendPdf")
            };
        }

        public UICommand GetPrintPdfCommand(IPdfGenerationTask generationTask, PageOrientation defaultPageOrientation, Func<bool> canExecute = null,
            Action extraAction = null, bool isPrintReportRenovationEnabled = false)
        {
            UICommand printPdfCommand = new UICommand(() =>
            {
                PrintPdf(generationTask, defaultPageOrientation);
                // Runs after PrintPdf returns, whether printing succeeded or an error dialog was
                // shown.
                extraAction?.Invoke();
            },
            canExecute)
            {
                Id = "Print",
                LabelKey = CreateLabelKey("PrintPdf"),
            };
            // IsPreferred is false unless the caller passes isPrintReportRenovationEnabled as
            // true.
            printPdfCommand.IsPreferred = isPrintReportRenovationEnabled;

            return printPdfCommand;
        }
    }
}
