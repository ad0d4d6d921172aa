/*
 * Code-behind for another markup-defined view, built in the same way and holding no other logic.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.BasicFitting;

/// <summary>
/// Interaction logic for BasicFittingView.xaml
/// </summary>
public partial class BasicFittingView
{
    public BasicFittingView()
    {
        // Loads the paired XAML and sets up its controls and named fields.
        InitializeComponent();
    }
}
