/*
 * Contract for logging the login state and support email clicks, including whether logs were
 * attached.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.User;

public interface IUserEventLogger
{
    void LogUserLoggedInEvent(bool userLoggedIn);

    void LogConsumerSupportEmailClicked(bool logsAttached);
}
