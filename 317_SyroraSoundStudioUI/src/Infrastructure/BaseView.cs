using System.Windows.Controls;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Infrastructure
{
    /// <summary>
    /// Base of the program's views: a user control that takes the focus style of the program.
    /// </summary>
    public class BaseView : UserControl, IViewFor
    {
        public BaseView()
        {
            Focusable = false;
        }

        object IViewFor.ViewModel
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }

    /// <summary>
    /// Base of the views shown in the dialog host.
    /// </summary>
    public class BaseDialog : BaseView
    {
    }
}
