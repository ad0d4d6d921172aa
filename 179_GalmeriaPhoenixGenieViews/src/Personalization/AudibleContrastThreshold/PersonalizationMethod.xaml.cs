/*
 * Code-behind for a XAML-defined PhoenixTool view; its constructor only loads the paired markup
 * through InitializeComponent.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Personalization.AudibleContrastThreshold
{
    public partial class PersonalizationMethod : PhoenixTool
    {
        public PersonalizationMethod()
        {
            InitializeComponent();
        }
    }
}
