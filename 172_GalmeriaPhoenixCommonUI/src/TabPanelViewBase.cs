namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A view shown as one tab (page) of a <see cref="WizardControl"/>: it is told when its tab is selected and
    /// when another tab is selected instead.
    /// </summary>
    public class TabPanelViewBase : PhoenixViewBase
    {
        /// <summary>
        /// This panel's tab became the selected one; <paramref name="previousPanel"/> is the panel selected before
        /// (null when there was none or it was not a panel).
        /// </summary>
        public virtual void OnTabPanelSelected(TabPanelViewBase previousPanel)
        {
        }

        /// <summary>
        /// Another tab (<paramref name="nextPanel"/>, null when not a panel) was selected instead of this one.
        /// </summary>
        public virtual void OnTabPanelUnselected(TabPanelViewBase nextPanel)
        {
        }

        /// <summary>
        /// The command of this panel's tab header: its view model's HeaderCommand (the step view models of the AutoFit and
        /// Verifit wizards hold one); null when the view model has none. 179's AutoFitViewModel/VerifitViewModel refresh it.
        /// </summary>
        public IUICommand TabHeaderCommand => ViewModel?.GetType().GetProperty("HeaderCommand")?.GetValue(ViewModel) as IUICommand;
    }
}
