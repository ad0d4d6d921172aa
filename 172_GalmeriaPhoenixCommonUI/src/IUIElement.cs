using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Represents a UI element that supports measurement and arrangement in WPF layout.
    /// </summary>
    internal interface IUIElement
    {
        /// <summary>
        /// Gets the desired size of the element after measurement.
        /// </summary>
        Size DesiredSize { get; }

        /// <summary>
        /// Positions and sizes the element within the final layout rectangle.
        /// </summary>
        /// <param name="finalRect">The rectangle that defines the final layout area.</param>
        void Arrange(Rect finalRect);

        /// <summary>
        /// Measures the element with the specified available size.
        /// </summary>
        /// <param name="avaialbleSize">The available size to use when measuring the element.</param>
        void Measure(Size avaialbleSize);
    }
}
