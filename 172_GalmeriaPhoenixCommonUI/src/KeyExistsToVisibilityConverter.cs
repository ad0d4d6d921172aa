using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Converts a resource key to a visibility value: visible when the resource exists,
    /// collapsed when it is missing.
    /// </summary>
    public class KeyExistsToVisibilityConverter : KeyExistsToObjectConverter<Visibility>
    {
        /// <summary>
        /// Makes a missing resource remove the element from layout instead of only hiding it.
        /// </summary>
        public KeyExistsToVisibilityConverter()
        {
            ExistsValue = Visibility.Visible;
            MissingValue = Visibility.Collapsed;
        }
    }
}
