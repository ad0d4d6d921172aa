/*
 * Code-behind for a PhoenixDialogBase dialog whose whole content and layout come from its XAML
 * markup.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.SoftwareVersionExpired;

/// <summary>
/// Interaction logic for SoftwareVersionExpiredOldView.xaml
/// </summary>
public partial class SoftwareVersionExpiredOldView: PhoenixDialogBase
{
    public SoftwareVersionExpiredOldView()
    {
        // Loads the XAML and builds the dialog's elements.
        InitializeComponent();
    }
}
