using System.Windows.Controls;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.TinnitusAcknowledgement
{
  /// <summary>
  /// This class is the partial code for the TinnitusAcknowledgementView.
  /// </summary>
  public partial class TinnitusAcknowledgementView : CommonUI.PhoenixViewBase
  {
    /// <summary>
    /// Creates a new instance of the <see cref="TinnitusAcknowledgementView"/> class.
    /// </summary>
    public TinnitusAcknowledgementView()
    {
      // InitializeComponent loads the XAML layout and wires its named elements, so it must run
      // before any code touches those elements; without it the view shows nothing.
      InitializeComponent();
    }
  }
}
