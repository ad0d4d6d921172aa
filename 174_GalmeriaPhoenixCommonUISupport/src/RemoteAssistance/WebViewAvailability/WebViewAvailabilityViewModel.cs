/*
 * Exported confirmation dialog view model that adds nothing to its base: the constructor forwards
 * the view-model support, and AddCommands only calls the base.
 */
using Galmeria.Phoenix.CommonUI.Support.DocumentLauncherHelpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.RemoteAssistance.WebViewAvailability
{
  [Export(typeof(WebViewAvailabilityViewModel))]
  public class WebViewAvailabilityViewModel : ConfirmationDialogViewModelBase
  {
    [ImportingConstructor]
    public WebViewAvailabilityViewModel(IViewModelSupport viewModelSupport)
      : base(viewModelSupport)
    {
    }

    protected override void AddCommands() {
      base.AddCommands();
    }
  }
}
