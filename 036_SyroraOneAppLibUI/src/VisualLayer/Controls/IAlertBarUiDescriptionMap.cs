/*
 * Maps an app message to the description an alert bar shows for it.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public interface IAlertBarUiDescriptionMap
{
    AlertBarUiDescription Map(AppMessage message);
}
