/*
 * Exposes every current app message as one DynamicData observable list.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using DynamicData;

namespace Syrora.OneApp.Lib.AppMessaging.Contracts;

public interface IAppMessagingCenter
{
    IObservableList<AppMessage> AllMessages { get; }
}
