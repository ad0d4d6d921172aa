using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;


/// <summary>
///  App message filters to be used on <see cref="AlertBarViewModel"/>
///  There is the option to use predefined filters or create custom ones
/// </summary>
public static class AlertFilters
{
    /// <summary>
    ///   This alert bar filter lets Hearing Status messages through only when the status
    ///   is set for a single instrument or for both instruments.
    ///   All other messages are let through.
    /// </summary>
    /// <returns>An App message filter for <see cref="HisStatusMessage"/></returns>
    public static AppMessageFilter ForAllInstruments
    {
        get
        {
            // Messages that are not HisStatusMessage always pass. Status messages pass only for a
            // single instrument or for both.
            return CreateSimpleFilter(message => message is not HisStatusMessage hisMessage ||
                                                 ForMonoInstrument(hisMessage) ||
                                                 ForBothInstruments(hisMessage)
            );
        }
    }

    /// <summary>
    ///   This alert bar filter will suppress messages when a predicate condition is not met
    /// </summary>
    /// <returns>An App message filter that applies the given predicate</returns>
    private static AppMessageFilter CreateSimpleFilter(Predicate<AppMessage> filterMethod)
    {
        return new AppMessageFilter(
            (message, _) => { return filterMethod(message); }
        );
    }

    private static bool ForMonoInstrument(HisStatusMessage? message)
    {
        // One side is true and the other is null; a side set to false does not count as mono.
        return message is { Left: true, Right: null } ||
               message is { Right: true, Left: null };
    }

    private static bool ForBothInstruments(this HisStatusMessage? message)
    {
        // Both sides must be true; a null message gives false.
        return message?.Left == true && message.Right == true;
    }
}
