/*
 * Exposes activity and data context state with their change events, for measuring render
 * performance.
 */
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IRenderPerformanceMeasurable
    {
        event System.EventHandler IsActiveChanged;
        event DependencyPropertyChangedEventHandler DataContextChanged;
        bool IsActive { get; }
        object DataContext { get; }
    }
}
