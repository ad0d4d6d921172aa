/*
 * Code-behind for a XAML dialog built on PhoenixSideableDialog, with no logic of its own.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifyAcoustics;

/// <summary>
///     Interaction logic for VerifyAcousticsOldView.xaml
/// </summary>
public partial class VerifyAcousticsOldView : PhoenixSideableDialog
{
    public VerifyAcousticsOldView()
    {
        // Builds the elements declared in the XAML markup.
        InitializeComponent();
    }
}
