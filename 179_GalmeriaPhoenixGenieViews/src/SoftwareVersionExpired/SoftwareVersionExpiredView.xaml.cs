/*
 * Code-behind for a PhoenixDialogBase dialog whose content and layout are defined entirely in
 * XAML.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.SoftwareVersionExpired;

/// <summary>
/// Interaction logic for SoftwareVersionExpiredView.xaml
/// </summary>
public partial class SoftwareVersionExpiredView : PhoenixDialogBase
{
    public SoftwareVersionExpiredView()
    {
        // Must run first, or named elements stay null.
        InitializeComponent();
    }
}
