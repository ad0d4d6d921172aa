/*
 * Exposes detected instruments as a read-only notifiable collection, plus a method that clears
 * them.
 */
namespace Galmeria.Phoenix.GenieViews
{
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.GenieViews.Utils;

    public interface IKnowDetectedInstruments
    {
        IReadOnlyNotifiableObservableCollection<InstrumentData> DetectedInstruments { get; }

        void ClearDetectedInstruments();
    }
}
