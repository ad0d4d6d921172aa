using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Infrastructure.Windows.Native;

namespace Syrora.SoundStudio.UI.Infrastructure.Windows
{
    /// <summary>
    /// Persists the window placement as XML in the SoundStudio settings and restores it on start.
    /// Every public method catches and logs its own exceptions, so a corrupt or missing setting
    /// never stops the window from opening or closing.
    /// </summary>
    [Component(ownership: Ownership.External)]
    public class WindowStateManager : IWindowStateManager
    {
        /// <summary>
        /// Normal window state
        /// </summary>
        private const int SwShowNormal = 1;

        /// <summary>
        /// Minimized window state
        /// </summary>
        private const int SwShowMinimized = 2;

        /// <summary>
        /// Logger
        /// </summary>
        private static readonly Logger<WindowStateManager> Logger = new NLogLogger<WindowStateManager>();

        /// <summary>
        /// SoundStudio settings manager
        /// </summary>
        private readonly IHcpSettingsManager settingsManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowStateManager" /> class.
        /// </summary>
        /// <param name="settingsManager">SoundStudio settings manager</param>
        public WindowStateManager(IHcpSettingsManager settingsManager)
        {
            this.settingsManager = settingsManager;
        }

        /// <summary>
        /// The set window placement.
        /// </summary>
        /// <param name="hwnd">The h wnd.</param>
        /// <param name="lpwndpl">The lpwndpl.</param>
        /// <returns>
        /// True if successful, false otherwise
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "In this case placing this method here seems to be more elegant and neat solution.")]
        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hwnd, [In] ref WindowPlacement lpwndpl);

        /// <summary>
        /// The get window placement.
        /// </summary>
        /// <param name="hwnd">The h wnd.</param>
        /// <param name="lpwndpl">The lpwndpl.</param>
        /// <returns>
        /// True if successful, false otherwise
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "In this case placing this method here seems to be more elegant and neat solution.")]
        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hwnd, out WindowPlacement lpwndpl);

        /// <summary>
        /// Loads window state from Soundstudio saved setting and applies it to the window
        /// </summary>
        /// <param name="windowHandle">Window handle</param>
        /// <returns>True if successful, false otherwise</returns>
        public bool SetWindowState(IntPtr windowHandle)
        {
            try
            {
                var windowState = GetSavedWindowPlacement();

                if (windowState == null)
                {
                    return false;
                }

                // Length must equal the native structure size or SetWindowPlacement rejects the
                // call; it is reset here rather than trusted from the saved XML.
                var plcMan = windowState.GetValueOrDefault();
                plcMan.Length = Marshal.SizeOf(typeof(WindowPlacement));
                // Saved flags are dropped so no restore behaviour stored from an earlier session
                // is replayed.
                plcMan.Flags = 0;
                // A window saved while minimized reopens in its normal state, so the application
                // never starts hidden in the taskbar.
                plcMan.ShowCmd = (plcMan.ShowCmd == SwShowMinimized ? SwShowNormal : plcMan.ShowCmd);
                // The native result is ignored; true means only that a saved placement was found
                // and applied.
                SetWindowPlacement(windowHandle, ref plcMan);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(e, $"Exception in {nameof(SetWindowState)}");
                return false;
            }
        }

        /// <summary>
        /// Returns the top-left corner of the restored (normal) rectangle, which is the same
        /// whether the window was saved maximized or minimized. Null when nothing is saved or the
        /// setting cannot be read.
        /// </summary>
        public Point? GetSavedWindowPosition()
        {
            try
            {
                var windowState = GetSavedWindowPlacement();
                return windowState == null ? null : new Point?(new Point(windowState.Value.NormalPosition.Left, windowState.Value.NormalPosition.Top));
            }
            catch (Exception e)
            {
                Logger.LogException(e, $"Exception in {nameof(GetSavedWindowPosition)}");
                return null;
            }
        }

        /// <summary>
        /// Saves window state to Soundstudio settings
        /// </summary>
        /// <param name="windowHandle">Window handle</param>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "MSDN says: 'If an object's Dispose method is called more than once, the object must ignore all calls after the first one. The object must not throw an exception if its Dispose method is called multiple times.'")]
        public void SaveWindowState(IntPtr windowHandle)
        {
            try
            {
                // If the native call fails, the previous saved state is kept rather than
                // overwritten.
                if (!GetWindowPlacement(windowHandle, out var plcMan))
                {
                    return;
                }

                var tr = new StringBuilder();

                // Without the declaration the stored string depends only on the placement, so the
                // comparison below matches for identical placements.
                var settings = new XmlWriterSettings { OmitXmlDeclaration = true };

                string windowState;
                using (var writer = XmlWriter.Create(tr, settings))
                {
                    var xs = new XmlSerializer(typeof(WindowPlacement));
                    xs.Serialize(writer, plcMan);
                }

                windowState = tr.ToString();

                // Settings are written only when the placement changed, which avoids a save on
                // every close with an unchanged window.
                if (settingsManager.HcpData.WindowState != windowState)
                {
                    settingsManager.HcpData.WindowState = windowState;
                    settingsManager.Save();
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e, $"Exception in {nameof(SaveWindowState)}");
            }
        }

        /// <summary>
        /// Gets saved window placement from SoundStudio settings
        /// </summary>
        /// <returns>Saved window state</returns>
        private WindowPlacement? GetSavedWindowPlacement()
        {
            var serializedPlacement = settingsManager.HcpData.WindowState;

            // Null or empty means no placement was ever saved; a malformed string instead throws
            // from Deserialize and is handled by the caller.
            if (string.IsNullOrEmpty(serializedPlacement))
            {
                return null;
            }

            var xmlSerializer = new XmlSerializer(typeof(WindowPlacement));
            return (WindowPlacement)xmlSerializer.Deserialize(new StringReader(serializedPlacement));
        }
    }
}
