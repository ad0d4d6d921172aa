/*
 * Event describing a selection for one fitting session by style id, family and StrictSide, with
 * publishing inherited unchanged from PhoenixEvent.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using BusinessLogic.InstrumentSelectionManager;
    using Application.ApplicationCore;

    public class SelectionChangedToNoneEvent : PhoenixEvent<SelectionChangedToNoneEvent>
    {
        public string FittingSessionId { get; set; }

        public string StyleId { get; set; }

        public FamilyKey Family { get; set; }

        public StrictSide Side { get; set; }
    }
}
