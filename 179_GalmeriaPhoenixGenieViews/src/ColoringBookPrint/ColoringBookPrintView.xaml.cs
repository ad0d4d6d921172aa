using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ColoringBookPrint
{
    /// <summary>
    /// Coloring book print view
    /// </summary>
    public partial class ColoringBookPrintView : PhoenixDialogBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColoringBookPrintView"/> class
        /// </summary>
        public ColoringBookPrintView()
        {
            // InitializeComponent loads the XAML layout, which supplies all of this window's
            // content; without this call the dialog opens empty.
            InitializeComponent();
        }
    }
}
