/*
 * Code-behind for a XAML dialog built on PhoenixDialogBase; the constructor only loads the markup.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifyAcoustics;

/// <summary>
///     Interaction logic for VerifyAcousticsView.xaml
/// </summary>
public partial class VerifyAcousticsView : PhoenixDialogBase
{
    public VerifyAcousticsView()
    {
        // Named XAML elements stay null until this call runs.
        InitializeComponent();
    }
}
