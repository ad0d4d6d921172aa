/*
 * Code-behind that only loads the view's XAML-defined layout when it is constructed.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.InstrumentSelection
{
    public partial class NoInstrumentView : PhoenixViewBase
    {
        public NoInstrumentView()
        {
            InitializeComponent();
        }
    }
}
