/*
 * Code-behind for a PhoenixDialogBase dialog with no logic beyond loading its XAML markup.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TermsAndConditions;

/// <summary>
/// Interaction logic for TermsAndConditionsOldView.xaml
/// </summary>
public partial class TermsAndConditionsOldView : PhoenixDialogBase
{
    public TermsAndConditionsOldView()
    {
        // Builds the element tree from the paired XAML.
        InitializeComponent();
    }
}
