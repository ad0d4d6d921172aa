/*
 * WPF user control whose constructor only loads its XAML-defined layout; it has no other logic.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.PersonalProfile
{
    public partial class PersonalizationClientData : UserControl
    {
        public PersonalizationClientData()
        {
            InitializeComponent();
        }
    }
}
