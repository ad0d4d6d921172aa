/*
 * Code-behind for a PhoenixDialogBase dialog whose content and layout are declared in its XAML.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.UnhandledExceptionDialog;

/// <summary>
/// Interaction logic for UnhandledExceptionView.xaml
/// </summary>
public partial class UnhandledExceptionView : PhoenixDialogBase
{
    public UnhandledExceptionView()
    {
        // Loads the XAML and builds the dialog's elements.
        InitializeComponent();
    }
}
