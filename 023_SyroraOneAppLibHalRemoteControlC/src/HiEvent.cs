/*
 * Base for events tagged with the Side they concern, plus an Rx operator that narrows any stream
 * of such events to a single side.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts
{
    public abstract class HiEvent
    {
        protected HiEvent(Side side)
        {
            Side = side;
        }

        public Side Side { get; }
    }

    public static class HiEventNotifierExtensions
    {
        public static IObservable<T> OfSide<T>(this IObservable<T> notifier, Side side)
            where T : HiEvent
        {
            return notifier.Where(s => s.Side == side);
        }
    }
}
