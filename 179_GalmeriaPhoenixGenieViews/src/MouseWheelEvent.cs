/*
 * Event payload for mouse wheel movement, deriving whole lines and a unit direction from the raw
 * Delta.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews
{
    public class MouseWheelEvent : PhoenixEvent<MouseWheelEvent>
    {
        public const int MouseWheelDeltaForOneLine = 120;

        public int Delta { get; set; }

        /// <summary>
        /// Integer division truncates toward zero: Delta 240 gives 2 lines, -360 gives -3 and 60
        /// gives 0, while Step is still 1.
        /// </summary>
        public int Lines => Delta != 0 ? Delta / MouseWheelDeltaForOneLine : 0;

        public int Step => Delta != 0 ? (Delta > 0 ? 1 : -1) : 0;
    }
}
