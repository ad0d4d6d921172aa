/*
 * WPF code-behind for a view deriving from PhoenixTool, whose only logic is loading its
 * XAML-defined layout on construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.PersonalProfile
{
    /// <summary>
    /// Interaction logic for PersonalProfileOldView.xaml
    /// </summary>
    public partial class PersonalProfileOldView : PhoenixTool
    {
        public PersonalProfileOldView()
        {
            // Elements named in the XAML are unset until this generated call loads the markup.
            InitializeComponent();
        }
    }
}
