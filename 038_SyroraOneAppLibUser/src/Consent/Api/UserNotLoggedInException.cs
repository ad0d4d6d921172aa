/*
 * Empty sealed exception type carrying only what the base Exception provides.
 */
namespace Syrora.OneApp.Lib.User.Consent.Api
{
    public sealed class UserNotLoggedInException : Exception;
}
