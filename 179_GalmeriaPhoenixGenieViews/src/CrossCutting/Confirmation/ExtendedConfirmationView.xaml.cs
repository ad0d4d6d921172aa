/*
 * Code-behind for another dialog view, whose constructor only builds its XAML-defined content by
 * calling InitializeComponent and nothing else.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.CrossCutting.Confirmation
{
    /// <summary>
    /// Interaction logic for ExtendedConfirmationView.xaml
    /// </summary>
    public partial class ExtendedConfirmationView : PhoenixDialogBase
    {
        public ExtendedConfirmationView()
        {
            InitializeComponent();
        }
    }
}
