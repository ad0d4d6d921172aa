/*
 * Supplies the async interaction to run for each app message id.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar.Interactions;

public interface IAlertBarInteractionSource
{
    IReadOnlyDictionary<AppMessageId, Func<Task>> Interactions { get; }
}
