using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ColoringBookPrint
{
    /// <summary>
    /// Coloring book print view, older layout
    /// </summary>
    public partial class ColoringBookPrintViewOld : PhoenixDialogBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColoringBookPrintViewOld"/> class
        /// </summary>
        public ColoringBookPrintViewOld()
        {
            // InitializeComponent loads the older XAML layout, the only source of this window's
            // content; without it the dialog shows nothing.
            InitializeComponent();
        }
    }
}
