/*
 * Code-behind for a second XAML-defined PhoenixTool view; constructing it only loads its own
 * paired markup through InitializeComponent.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Personalization.AudibleContrastThreshold
{
    public partial class PersonalizationMethodOld : PhoenixTool
    {
        public PersonalizationMethodOld()
        {
            InitializeComponent();
        }
    }
}
