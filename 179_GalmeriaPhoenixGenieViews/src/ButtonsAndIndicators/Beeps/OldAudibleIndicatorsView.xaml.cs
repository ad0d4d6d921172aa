/*
 * Code-behind for a TabPanelViewBase view; all of its layout and behavior come from the XAML and
 * the base class.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.Beeps
{
    public partial class OldAudibleIndicatorsView : TabPanelViewBase
    {
        public OldAudibleIndicatorsView()
        {
            InitializeComponent();
        }
    }

}
