using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Base of the application's windows (shell, dialog hosts, the remote-assistance window): a WPF window that is its
    /// own IPhoenixWindow.
    /// </summary>
    public class PhoenixWindow : Window, IPhoenixWindow
    {
        public Window AsWindow => this;

        /// <summary>
        /// An owner that is not a PhoenixWindow is handed out wrapped.
        /// </summary>
        IPhoenixWindow IPhoenixWindow.Owner
        {
            get => Owner == null ? null : Owner as IPhoenixWindow ?? new PhoenixWindowAdapter(Owner);
            set => Owner = value?.AsWindow;
        }
    }
}
