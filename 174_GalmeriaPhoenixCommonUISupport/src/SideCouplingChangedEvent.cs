/*
 * Event carrying a side coupling context and whether coupling is now on.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Application.ApplicationCore;

    public class SideCouplingChangedEvent : PhoenixEvent<SideCouplingChangedEvent>
    {
        public SideCouplingContext Context { get; set; }

        public bool IsSideCouplingOn { get; set; }
    }
}
