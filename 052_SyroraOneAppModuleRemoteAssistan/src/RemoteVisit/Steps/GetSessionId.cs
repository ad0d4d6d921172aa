/*
 * Reads the logged-in user from the token provider and turns it into a remote session id or a
 * TokenNotAvailable error. Two filters share one asynchronous lookup, and their results are
 * merged, ending early when disposeStream fires.
 */
using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud;
using static Syrora.OneApp.Lib.Diagnostics.Contracts.AppLoggerExtensions;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Steps;

internal sealed class GetSessionId(ITokenProvider tokenProvider, IAppLogger<GetSessionId> logger)
    : IGetSessionId
{
    public IObservable<OperationResult<SessionError, RemoteSessionId>> CreateObservable(
        IObservable<Unit> disposeStream)
    {
        // The email conditions are complementary, so a user with an email yields only a success,
        // and a null user or empty email yields only the error.
        Func<IObservable<LoggedUser>, IObservable<OperationResult<SessionError, RemoteSessionId>>>[]
            switchFunc
                =
            [
                det =>
                    det.Where(details => string.IsNullOrEmpty(details?.Email))
                        .Select(_ =>
                            OperationResult<SessionError, RemoteSessionId>.Error(SessionError
                                .TokenNotAvailable)),
                det =>
                    det.WithValue().Where(details => !string.IsNullOrEmpty(details.Email))
                        .Select(details =>
                            OperationResult<SessionError, RemoteSessionId>.Success(CreateSessionId(details)))
            ];

        // Publish with AutoConnect set to the filter count runs the lookup once, after both
        // filters have subscribed.
        var detailsStream = Observable.FromAsync(async () =>
            {
                logger.LogOperationStarted();
                var result = await tokenProvider.GetLoggedUserAsync();
                logger.LogOperationEnded();
                return result;
            })
            .Publish()
            .AutoConnect(switchFunc.Length)
            .TakeUntil(disposeStream);

        return switchFunc.Select(filter => filter(detailsStream))
            .Merge();
    }

    private static RemoteSessionId CreateSessionId(LoggedUser details)
        => new(details.Email);
}
