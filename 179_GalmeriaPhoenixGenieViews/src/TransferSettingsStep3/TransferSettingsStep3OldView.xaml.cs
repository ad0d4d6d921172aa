// using Galmeria.Phoenix.GenieViewModels.TransferSettingsStep3;

namespace Galmeria.Phoenix.GenieViews.TransferSettingsStep3;

/// <summary>
///     Interaction logic for TransferSettingsStep3OldView.xaml
/// </summary>
public partial class TransferSettingsStep3OldView
{
    /// <summary>
    /// InitializeComponent must run in the constructor to build SummaryPanel and
    /// TargetInstrumentsPanel.
    /// </summary>
    public TransferSettingsStep3OldView() => InitializeComponent();
}
