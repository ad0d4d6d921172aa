/*
 * Concrete window type the app creates for its single main window.
 */
namespace Syrora.OneApp;

public sealed class ApplicationWindow : Window
{
}
