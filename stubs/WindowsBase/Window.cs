// Stand-in for WPF's System.Windows.Window and WindowState (PresentationFramework): only the members the project calls.
namespace System.Windows
{
    public enum WindowState
    {
        Normal = 0,
        Minimized = 1,
        Maximized = 2,
    }

    /// <summary>
    /// A top-level window of the host: its state (normal, minimized, maximized) and whether it is the active window. No
    /// desktop shows it here; a host that stands in for the WPF program sets it as its application's main window.
    /// </summary>
    public class Window
    {
        public WindowState WindowState { get; set; }

        public bool IsActive { get; private set; }

        /// <summary>Makes this window the active one (the process's only window here, so it always succeeds).</summary>
        public bool Activate()
        {
            IsActive = true;
            return true;
        }
    }
}
