/*
 * Keeps command names as strings. Only some of the values end in Command, so compare against these
 * constants rather than building names.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public static class CommandNames
{
    public const string EnsureAcousticsAreVerified = "EnsureAcousticsAreVerifiedCommand";

    public const string LoadStandaloneDataCommand = "LoadStandaloneDataCommand";

    public const string WaitForPendingActionsInActionQueue = "WaitForPendingActionsInActionQueue";
    public const string WaitForPendingEventsInActionQueue = "WaitForPendingEventsInActionQueue";
}
