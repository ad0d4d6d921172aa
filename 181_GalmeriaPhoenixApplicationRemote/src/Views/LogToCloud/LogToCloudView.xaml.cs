namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.LogToCloud;

/// <summary>
/// This class is the partial code for the LogToCloudView.
/// </summary>
public partial class LogToCloudView : CommonUI.PhoenixViewBase
{
  /// <summary>
  /// Creates a new instance of the <see cref="LogToCloudView"/> class.
  /// </summary>
  public LogToCloudView()
  {
    // Loads the XAML layout; any member that reads named elements must run after this call,
    // otherwise those fields are still null.
    InitializeComponent();
  }
}
