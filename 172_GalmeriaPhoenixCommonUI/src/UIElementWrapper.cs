using System.Windows;

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// A WPF element seen through <see cref="IUIElement"/> by the gap calculation.
/// </summary>
internal class UIElementWrapper : IUIElement
{
    public UIElementWrapper(UIElement element)
    {
        Element = element;
    }

    public UIElement Element { get; }

    public Size DesiredSize => Element.DesiredSize;

    public void Arrange(Rect finalRect) => Element.Arrange(finalRect);

    public void Measure(Size avaialbleSize) => Element.Measure(avaialbleSize);
}
