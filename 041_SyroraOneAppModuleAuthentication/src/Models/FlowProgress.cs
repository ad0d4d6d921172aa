using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.Authentication.Core.Models
{
    /// <summary>
    /// What a flow reports while it runs: that it started (its first screen is shown), then its results. A result
    /// converts to progress, so a flow reports it as it is.
    /// </summary>
    public abstract record FlowProgress<T>
    {
        public static implicit operator FlowProgress<T>(T result) => new FlowResult<T>(result);
    }

    public sealed record FlowStarted<T> : FlowProgress<T>;

    public sealed record FlowResult<T>(T Result) : FlowProgress<T>;

    public static class FlowProgressExtensions
    {
        /// <summary>
        /// Splits a flow's progress into its start (one value once the flow started) and its results.
        /// </summary>
        public static (IObservable<Unit> IsStarted, IObservable<T> Progress) Split<T>(this IObservable<FlowProgress<T>> source)
        {
            return (source.OfType<FlowStarted<T>>().Select(_ => Unit.Default).FirstAsync(),
                source.OfType<FlowResult<T>>().Select(result => result.Result));
        }
    }
}
