/*
 * WPF tab-panel view whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifitStep2;

public partial class VerifitStep2View : TabPanelViewBase
{
    public VerifitStep2View()
    {
        // Builds the controls declared in the XAML.
        InitializeComponent();
    }
}
