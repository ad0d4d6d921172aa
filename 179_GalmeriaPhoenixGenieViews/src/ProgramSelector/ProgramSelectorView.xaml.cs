/*
 * Code-behind for a view that derives from PhoenixViewBase and has no logic beyond building its
 * XAML content.
 */
namespace Galmeria.Phoenix.GenieViews.ProgramSelector
{
    #region Using Directives

    using Galmeria.Phoenix.CommonUI;

    using Galmeria.Phoenix.GenieViews.ProgramSelector;

    #endregion

    public partial class ProgramSelectorView : PhoenixViewBase
    {
        #region Constructors and Destructors

        public ProgramSelectorView()
        {
            // Builds the controls declared in the paired XAML markup, so the view has no content
            // until this runs.
            this.InitializeComponent();
        }

        #endregion
    }
}
