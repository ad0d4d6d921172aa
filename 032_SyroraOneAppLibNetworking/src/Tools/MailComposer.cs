/*
 * Opens the platform mail composer with a plain-text draft to one recipient and at most one
 * attachment, returning true once the draft is handed off and false when the device lacks email
 * support.
 */
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Mail;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;

namespace Syrora.OneApp.Lib.Networking.Tools
{
    public sealed class MailComposer : IMailComposer
    {
        /// <summary>
        /// Reports true without checking; missing support shows up only as ComposeMail returning
        /// false.
        /// </summary>
        public bool CanSendEmail() => true;

        public async Task<bool> ComposeMail(string to, string title = "", string message = "",
            string attachment = "")
        {
            try
            {
                var messageData = new EmailMessage
                {
                    To = new List<string>(1) { to },
                    Subject = title,
                    Body = message,
                    Attachments = !string.IsNullOrEmpty(attachment)
                        ? new List<EmailAttachment>(1) { new(attachment) }
                        : null,
                    BodyFormat = EmailBodyFormat.PlainText
                };

                await Email.ComposeAsync(messageData);
                return true;
            }
            catch (FeatureNotSupportedException)
            {
                // Only unsupported-feature errors become false; other exceptions reach the caller.
                return false;
            }
        }
    }
}
