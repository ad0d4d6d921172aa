using System.Net.Mail;
using Galmeria.Phoenix.Application.RemoteAssistance.Sanitizer;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.ResetPassword
{
    /// <summary>
    /// Implements the <see cref="IEmailAddressSanitizer"/> interface.
    /// </summary>
    [Export(new[] {typeof(IEmailAddressSanitizer)}, IsSingleton = false)]
    public class EmailAddressSanitizer: IEmailAddressSanitizer
    {
        /// <summary>
        /// Sanitizes the provided email address.
        /// </summary>
        /// <param name="emailAddress">The email address to be sanitized.</param>
        /// <param name="emailAddressOutput">The sanitized email address.</param>
        /// <returns><c>true</c> if sanitization has been successfully finished; otherwise <c>false</c>.</returns>
        public bool TrySanitize(string emailAddress, out string emailAddressOutput)
        {
            bool isValidEmail = true;
            // Gives the out parameter a value on every path, since an out parameter must be set
            // before any return.
            emailAddressOutput = emailAddress;

            // MailAddress throws on null, empty or malformed input; every such failure is reported
            // as false.
            try
            {
                var mailAddress = new MailAddress(emailAddress);
                emailAddressOutput = mailAddress.Address;
            }
            catch
            {
                return false;
            }

            return isValidEmail;
        }
    }
}
