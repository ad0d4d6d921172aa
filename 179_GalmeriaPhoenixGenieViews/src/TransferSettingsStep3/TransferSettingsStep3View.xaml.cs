/*
 * Code-behind for another WPF view on TabPanelViewBase, holding no logic beyond loading its
 * markup.
 */
#region using directives

using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

#endregion

namespace Galmeria.Phoenix.GenieViews.TransferSettingsStep3
{
    /// <summary>
    /// Interaction logic for TransferSettingsStep3View.xaml
    /// </summary>
    public partial class TransferSettingsStep3View : TabPanelViewBase
    {
        public TransferSettingsStep3View()
        {
            // Keep this call in the constructor so the elements named in the XAML exist before
            // anything uses them.
            InitializeComponent();
        }
    }
}
