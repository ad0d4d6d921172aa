/*
 * Event carrying the selected family as a FamilyKey, with publishing inherited unchanged from
 * PhoenixEvent.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

    public class FamilySelectionChangedEvent : PhoenixEvent<FamilySelectionChangedEvent>
    {
        public FamilyKey SelectedFamily { get; set; }
    }
}
