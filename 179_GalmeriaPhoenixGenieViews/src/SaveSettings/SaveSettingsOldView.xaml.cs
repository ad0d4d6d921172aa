/*
 * Dialog code-behind built on PhoenixDialogBase, whose constructor only loads its paired XAML
 * markup.
 */
using Galmeria.Phoenix.CommonUI;
using System.Windows;

namespace Galmeria.Phoenix.GenieViews.SaveSettings
{
    public partial class SaveSettingsOldView : PhoenixDialogBase
    {
        public SaveSettingsOldView()
        {
            this.InitializeComponent();
        }
    }
}
