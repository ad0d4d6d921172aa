/*
 * Gives the popup a single button, labelled Go Back with the Id "Ok", that closes it with a
 * negative result and then asks the To_PreviousState command to move back.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DevelopmentStandInPopup
{
    [Export(new[] { typeof(DevelopmentStandInPopupViewModel) }, IsSingleton = false)]
    public class DevelopmentStandInPopupViewModel : PhoenixViewModelBase
    {
        [ImportingConstructor]
        public DevelopmentStandInPopupViewModel(IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            Commands.Add(new UICommand(ExecuteGoBack)
            {
                Id = "Ok",
                Label = "Go Back",
            });
        }

        private void ExecuteGoBack()
        {
            DialogResult = false;
            // If no command is registered under that name, the null-conditional call does nothing
            // and only the dialog result is set.
            GetCommand("To_PreviousState")?.Execute(null);
        }
    }
}
