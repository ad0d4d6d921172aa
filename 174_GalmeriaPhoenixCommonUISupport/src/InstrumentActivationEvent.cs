/*
 * Event carrying an ActivateInstrumentsResult as its only data, with publishing inherited
 * unchanged from PhoenixEvent.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

    public class InstrumentActivationEvent : PhoenixEvent<InstrumentActivationEvent>
    {
        public ActivateInstrumentsResult ActivationResult { get; set; }
    }
}
