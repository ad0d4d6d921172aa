using System.Windows.Markup;

using Galmeria.Phoenix.CommonUI;


namespace Galmeria.Phoenix.GenieViews.SiiTable
{
    /// <summary>
    /// Code behind for SiiTableOldView
    /// </summary>
    public partial class SiiTableOldView : PhoenixDialogBase
    {
        /// <summary>
        //  SiiTableOldView constructor
        /// </summary>
        public SiiTableOldView()
        {
            // InitializeComponent loads the markup and creates SiiMatrix; the field stays null
            // until this call returns.
            InitializeComponent();
        }
    }
}
