/*
 * WPF code-behind for a PhoenixTool-derived view with the same shape: a constructor that only
 * loads its XAML-defined content.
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
    public partial class RemSettingsView : PhoenixTool
    {
        /// <summary>
        /// Constructor
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", MessageId = "<PhoenixTool>", Justification = "PhoenixTool is registered with the shell")]
        public RemSettingsView()
        {
            // Generated by the XAML build; without this call the view would have no visual
            // content.
            InitializeComponent();
        }
    }
}
