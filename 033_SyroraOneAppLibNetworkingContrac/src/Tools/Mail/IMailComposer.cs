/*
 * Checks whether email can be sent and composes a message; the title, message and attachment
 * default to empty strings.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Networking.Contracts.Tools.Mail;

public interface IMailComposer
{
    bool CanSendEmail();
    Task<bool> ComposeMail(string to, string title = "", string message = "", string attachment = "");
}
