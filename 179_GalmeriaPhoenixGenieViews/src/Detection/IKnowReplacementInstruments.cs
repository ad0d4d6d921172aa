/*
 * Exposes an observable, read-only collection of replacement instruments that other components can
 * watch.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.Detection
{
    public interface IKnowReplacementInstruments
    {
        IReadOnlyNotifiableObservableCollection<InstrumentData> ReplacementInstruments { get; }
    }
}
