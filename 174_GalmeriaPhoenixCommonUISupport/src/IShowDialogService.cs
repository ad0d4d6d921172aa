using System;
using System.Windows;
using Microsoft.Win32;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Shows Win32 common dialogs; the overloads differ only in how the owner window is chosen.
/// </summary>
public interface IShowDialogService
{
    /// <summary>Shows the specified <see cref="T:Microsoft.Win32.CommonDialog" /> using an owner determined by internal logic</summary>
    /// <param name="dialog">The <see cref="T:Microsoft.Win32.CommonDialog" /> to show.</param>
    /// <returns>A null reference, or a nullable Boolean value that specifies whether the activity was accepted (true) or canceled (false). The return value is the value of DialogResult property before a modal dialog box closes.</returns>
    bool? ShowDialog(CommonDialog dialog);

    /// <summary>Shows the specified <see cref="T:Microsoft.Win32.CommonDialog" /> using the specified owner.</summary>
    /// <param name="dialog">The <see cref="T:Microsoft.Win32.CommonDialog" /> to show.</param>
    /// <param name="owner">The <see cref="T:System.Windows.Window" /> to use as the owner.</param>
    /// <returns>A null reference, or a nullable Boolean value that specifies whether the activity was accepted (true) or canceled (false). The return value is the value of DialogResult property before a modal dialog box closes.</returns>
    bool? ShowDialog(CommonDialog dialog, Window owner);
}
