/*
 * Code-behind for another PhoenixDialogBase dialog; its constructor only loads the matching XAML
 * markup.
 */
using Galmeria.Phoenix.CommonUI;
using System.Windows;

namespace Galmeria.Phoenix.GenieViews.SaveSettings
{
    public partial class SaveSettingsView : PhoenixDialogBase
    {
        public SaveSettingsView()
        {
            this.InitializeComponent();
        }
    }
}
