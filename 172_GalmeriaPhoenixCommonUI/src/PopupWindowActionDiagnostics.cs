/*
 * Writes diagnostic log entries about popup windows, their owners and re-centering. Every method
 * returns at once when no logger is given or the needed level is off. Costlier work, such as
 * walking all application windows, is therefore done only when its output will be written. Windows
 * are identified by hash code plus a short name built from their data context or type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.CommonUI
{
    public static class PopupWindowActionDiagnostics
    {
        public static void AfterWindowOwnerAttached(ILogging logging, Window popupWindow)
        {
            if (logging == null)
            {
                return;
            }

            if (!logging.IsInfoEnabled)
            {
                return;
            }

            logging.Info(
                $"Window({popupWindow.GetHashCode()}/'{GetWindowSmartName(popupWindow)}').Owner = Window({popupWindow.Owner?.GetHashCode()}/'{GetWindowSmartName(popupWindow?.Owner)}')");

            // Builds one multi-line entry listing each window of the current application with its
            // owner. The text is trimmed before logging to drop the final line break.
            string allInfo = "Windows:" + Environment.NewLine;
            Window[] allWindows = System.Windows.Application.Current.Windows.Cast<Window>().ToArray();
            foreach (Window w in allWindows)
            {
                allInfo +=
                    $"  > Window({w.GetHashCode()}/'{GetWindowSmartName(w)}').Owner = Window({w.Owner?.GetHashCode()}/'{GetWindowSmartName(w?.Owner)}'){Environment.NewLine}";
            }

            logging.Info(allInfo.Trim());

            // Counts windows whose owner is the main window. More than one adds an entry with the
            // current stack trace, showing where the second owner link was made.
            int countOfShells = allWindows.Count(w => w.Owner == System.Windows.Application.Current.MainWindow);
            if (countOfShells > 1)
            {
                logging.Info("MainWindow as owner of 2 dialogs. " + Environment.StackTrace);
            }
        }

        public static void StartedFindingPopupWindowOwner(ILogging logging, IEnumerable<Window> allWindows)
        {
            if (logging == null)
            {
                return;
            }

            if (!logging.IsInfoEnabled)
            {
                return;
            }

            // Only windows that are shown as dialogs and have no owner are counted, and nothing is
            // logged when there are none.
            Window[] dialogsWithoutOwner = allWindows
                .Where(DialogExtensions.IsShownAsDialog)
                .Where(w => w.Owner == null)
                .ToArray();
            if (dialogsWithoutOwner.Length > 0)
            {
                logging.Info($"Found '{dialogsWithoutOwner.Length}' dialogs without owner.");
            }
        }

        public static void CenteringDueToSizeChanged(ILogging logging, Window wrapperWindow)
        {
            if (logging == null)
            {
                return;
            }

            if (!logging.IsDebugEnabled)
            {
                return;
            }

            logging.Debug(
                $"Centering window due to its size change: Window({wrapperWindow.GetHashCode()}/'{GetWindowSmartName(wrapperWindow)}')");
        }

        public static void CenteringDueToContentRendered(ILogging logging, Window wrapperWindow)
        {
            if (logging == null)
            {
                return;
            }

            if (!logging.IsDebugEnabled)
            {
                return;
            }

            logging.Debug(
                $"Centering window due to its content rendered: Window({wrapperWindow.GetHashCode()}/'{GetWindowSmartName(wrapperWindow)}')");
        }

        private static string GetWindowSmartName(Window w)
        {
            // Name precedence: null gives <NULL>. A PhoenixViewModelBase data context gives VM:
            // plus its type name, and any other data context gives DC: plus its type name.
            // Otherwise W: plus the window type is used. Example: a plain Window with no data
            // context logs as W:Window.
            if (w is null)
            {
                return "<NULL>";
            }

            if (w.DataContext is PhoenixViewModelBase context)
            {
                return $"VM:{context.GetType().Name}";
            }

            if (w.DataContext != null)
            {
                return $"DC:{w.DataContext.GetType().Name}";
            }

            return $"W:{w.GetType().Name}";
        }
    }
}
