/*
 * Code-behind for a PhoenixDialogBase dialog whose content and layout live entirely in its XAML.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TermsAndConditions;

/// <summary>
/// Interaction logic for TermsAndConditionsView.xaml
/// </summary>
public partial class TermsAndConditionsView : PhoenixDialogBase
{

    public TermsAndConditionsView()
    {
        // Without this call the dialog shows nothing.
        InitializeComponent();
    }

}
