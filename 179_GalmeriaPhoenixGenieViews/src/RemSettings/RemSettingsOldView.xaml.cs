/*
 * Code-behind for a WPF view derived from PhoenixTool; the constructor only builds the view's
 * content from its matching XAML markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.RemSettings
{
    /// <summary>
    /// RemSettings view
    /// </summary>
    public partial class RemSettingsOldView : PhoenixTool
    {
        /// <summary>
        /// Constructor
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", MessageId = "<PhoenixTool>", Justification = "PhoenixTool is registered with the shell")]
        public RemSettingsOldView()
        {
            // Loads the XAML-defined elements; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
