/*
 * Creates the application shell as a WPF DependencyObject.
 */
using System.Windows;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface IShellFactory
    {
        DependencyObject CreateShell();
    }
}
