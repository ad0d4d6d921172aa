/*
 * WPF user control with no behaviour beyond loading its XAML-defined visual tree when constructed.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.PersonalProfile
{
    public partial class PersonalizationClientDataOld : UserControl
    {
        public PersonalizationClientDataOld()
        {
            InitializeComponent();
        }
    }
}
