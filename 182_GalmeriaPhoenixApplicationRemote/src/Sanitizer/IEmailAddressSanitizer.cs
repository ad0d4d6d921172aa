/*
 * Try-pattern contract: returns whether the email address could be sanitized, giving the result as
 * out.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Sanitizer;

public interface IEmailAddressSanitizer
{
    bool TrySanitize(string emailAddress, out string emailAddressOutput);
}
