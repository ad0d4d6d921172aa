/*
 * Shows common dialogs modally and returns their nullable result, owned by the main window, by a
 * given window, or by no window.
 */
using Microsoft.Win32;

using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
  /// <summary>
  /// Window service to show Dialogs.
  /// </summary>
  [Export(typeof(IShowDialogService))]
  public class ShowDialogService : IShowDialogService
  {

    public bool? ShowDialog(CommonDialog dialog)
    {
      // Current is null outside a running application, and then a null owner is passed to the
      // dialog.
      var mainWindow = System.Windows.Application.Current?.MainWindow;
      return dialog.ShowDialog(mainWindow);
    }

    public bool? ShowDialog(CommonDialog dialog, System.Windows.Window? owner)
    {
      if (owner is not null)
      {
        return dialog.ShowDialog(owner);
      }
      else
      {
        return dialog.ShowDialog();
      }
    }
  }
}
