using Galmeria.Phoenix.Application.RemoteAssistance.Window;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.ResetPassword
{
  /// <summary>
  /// This class is the partial code for the ResetPasswordView.
  /// </summary>
  public partial class ResetPasswordView : RemoteAssistanceDialog
  {
    /// <summary>
    /// Creates a new instance of the <see cref="ResetPasswordView"/> class.
    /// </summary>
    public ResetPasswordView()
    {
      // The layout is loaded here, so base-class setup from RemoteAssistanceDialog has already
      // run; controls declared in XAML exist only after this call returns.
      InitializeComponent();
    }
  }
}
