/*
 * Tells whether a suggested replacement program is present in the given fitting session.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IIncompatibleProgramsNotificationSupport
{
    bool IsSuggestedReplacementProgramPresent(string fittingSessionId);
}
