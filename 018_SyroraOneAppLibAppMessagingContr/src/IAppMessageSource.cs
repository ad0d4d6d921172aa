/*
 * Observable source of one message type, which MessageType reports by default.
 */
using System;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

namespace Syrora.OneApp.Lib.AppMessaging.Contracts;

public interface IAppMessageSource<out T> : IObservable<T> where T : AppMessage
{
    public Type MessageType => typeof(T);
}
