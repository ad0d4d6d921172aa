/*
 * Holds a knob's drawn position and hit radius for one equaliser option. The knob keeps no touched
 * state of its own: it reads and writes the option's Focused flag, so marking it touched is
 * visible to anything bound to that view model.
 */
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Module.RemoteControl.UI.Equaliser
{
    internal class Knob
    {
        public Knob(EqualiserOptionViewModel option, PointF position, float radius, float touchHandicap)
        {
            Option = option;
            Position = position;
            Radius = radius;
            TouchHandicap = touchHandicap;
        }

        public EqualiserOptionViewModel Option { get; }

        public float Radius { get; }

        /// <summary>
        /// Reflects Option.Focused live, so Touched changes whenever MarkAsTouched or
        /// MarkAsNotTouched runs or the view model changes elsewhere.
        /// </summary>
        public bool Touched => Option.Focused;

        public PointF Position { get; private set; }

        public float TouchHandicap { get; }

        public void SetPosition(float x, float y)
        {
            Position = new PointF(x, y);
        }

        public void MarkAsTouched()
        {
            Option.Focused = true;
        }

        public void MarkAsNotTouched()
        {
            Option.Focused = false;
        }
    }
}
