/*
 * Window helpers: find all windows or the root window, center a window on the main one, bring
 * windows to the front, and expose the application window handle.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IWindowInteroperabilityHelper
    {
        /// <summary>
        /// Takes the ids as IntPtr values.
        /// </summary>
        void MoveActiveOrAppWindowToForeground(IEnumerable<IntPtr> activeThreadIds);

        IPhoenixWindow[] FindAllWindows();

        IPhoenixWindow FindRootWindow();

        void CenterWindowToMain(IPhoenixWindow target);
        IntPtr AppWindowHandle { get; }

        /// <summary>
        /// Accepts any number of window titles in one call.
        /// </summary>
        void BringWindowToFrontByTitleAndKeepItOnTop(params string[] windowTitles);
        void BringB2CToFront();
    }
}
