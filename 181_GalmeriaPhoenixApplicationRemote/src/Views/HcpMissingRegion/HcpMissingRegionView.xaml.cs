using Galmeria.Phoenix.Application.RemoteAssistance.Window;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.HcpMissingRegion
{
  /// <summary>
  /// This class is the partial code for the HcpMissingRegionView.
  /// </summary>
  public partial class HcpMissingRegionView : RemoteAssistanceDialog
  {
    /// <summary>
    /// Creates a new instance of the <see cref="HcpMissingRegionView"/> class.
    /// </summary>
    public HcpMissingRegionView()
    {
      // Builds the controls declared in XAML on top of the RemoteAssistanceDialog base; removing
      // this call leaves the dialog empty and its named fields null.
      InitializeComponent();
    }
  }
}
