/*
 * Immutable data for one touch: the element touched, the touch phase, and a function that returns
 * a position for a given element, or null.
 */
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Touch;

public sealed class TouchedEventArgs : EventArgs
{
    public TouchedEventArgs(IElement touchedElement, TouchType touchType, Func<IElement, Point?> getPosition)
    {
        TouchedElement = touchedElement;
        TouchType = touchType;
        GetPosition = getPosition;
    }
    
    public IElement TouchedElement { get; }
    
    public TouchType TouchType { get; }
    
    public Func<IElement, Point?> GetPosition { get; }
}
