/*
 * Routes published events to handlers by the static event type used at the call. Subscribe wraps
 * each handler in a casting delegate and stores it in a per-type concurrent set; disposing the
 * returned object removes that wrapper. Publish starts every handler currently registered for the
 * type and returns a task that completes when all of theirs do. If nothing ever subscribed for
 * that type, the task is already complete.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Data.Utils
{
	[Component(Ownership = Ownership.Internal, RegisteredAs = new[] { typeof(IEventAggregator) })]
	public sealed class EventAggregator : IEventAggregator
	{
		private readonly ConcurrentDictionary<Type, ConcurrentDictionary<Func<object, Task>, object>> subscriptions =
						new ConcurrentDictionary<Type, ConcurrentDictionary<Func<object, Task>, object>>();

		public IDisposable Subscribe<TEvent>(Func<TEvent, Task> handler)
		{
			// A new wrapper is made on every call, so subscribing the same handler twice registers
			// it twice. Each disposal removes only its own wrapper.
			Func<object, Task> actualHandler = o => handler((TEvent)o);

			ConcurrentDictionary<Func<object, Task>, object> handlers =
				subscriptions.GetOrAdd(
					typeof(TEvent),
					_ => new ConcurrentDictionary<Func<object, Task>, object>()
				);

			handlers.TryAdd(actualHandler, null);

			return Disposable.Create(
				() => {
					object temp;
					handlers.TryRemove(actualHandler, out temp);
				}
			);
		}

		public Task Publish<TEvent>(TEvent data)
		{
			ConcurrentDictionary<Func<object, Task>, object> value;

			if (!subscriptions.TryGetValue(typeof(TEvent), out value))
			{
				return Task.CompletedTask;
			}

			// ToArray runs all handlers at once over a snapshot of the keys. A handler that throws
			// synchronously makes Publish throw instead of returning a faulted task.
			return Task.WhenAll(value.Keys.Select(handler => handler(data)).ToArray());
		}
	}
}
