using System.Windows.Markup;

using Galmeria.Phoenix.CommonUI;


namespace Galmeria.Phoenix.GenieViews.SiiTable
{
    /// <summary>
    /// Code behind for SiiTableView
    /// </summary>
    public partial class SiiTableView : PhoenixDialogBase
    {
        /// <summary>
        //  SiiTableView constructor
        /// </summary>
        public SiiTableView()
        {
            // InitializeComponent loads the markup and assigns SiiMatrix, so any code touching the
            // matrix must run after it.
            InitializeComponent();
        }
    }
}
