/*
 * Carries a Sideable set of InstrumentKey values as the payload of an event whose publishing is
 * inherited from PhoenixEvent.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Application.ApplicationCore;
    using BusinessLogic.InstrumentSelectionManager;

    public class ApplyingDetectedInstrumentsEvent: PhoenixEvent<ApplyingDetectedInstrumentsEvent>
    {
        public Sideable<InstrumentKey> DetectedInstruments { get; set; }
    }
}
