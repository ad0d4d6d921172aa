namespace Galmeria.Phoenix.CommonUI
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    /// <summary>
    /// Defines the <see cref="AxisRangeChangedEvent" />.
    /// </summary>
    internal class AxisRangeChangedEvent : PhoenixEvent<AxisRangeChangedEvent>
    {
    }
}
