using System.Collections.Generic;
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Allows customers to do post processing on custom markers.
    /// </summary>
    public interface ICustomMarkerPostProcessor
    {
        /// <summary>
        /// Allows post processing to be applied on custom markers.
        /// </summary>
        /// <param name="markerElements">Elements of the custom marker sorted in drawing order</param>
        void PostProcess(IReadOnlyList<FrameworkElement> markerElements);
    }
}
