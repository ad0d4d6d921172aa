using System.Runtime.Versioning;

namespace Galmeria.Phoenix.GenieViews.AcceptNewSelection
{
    /// <summary>
    /// View to ask user to accept a new selection type.
    /// </summary>
    public partial class AcceptNewSelectionView : Galmeria.Phoenix.CommonUI.PhoenixDialogBase
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public AcceptNewSelectionView()
        {
            // Builds the controls declared in the matching XAML and wires up its named elements;
            // it must run before any of those elements is read or changed, or they are still null.
            InitializeComponent();
        }

        #endregion


    }
}
