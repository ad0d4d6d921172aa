/*
 * Registers the print template editor view and its view model for the modal dialog region and
 * exposes an always-enabled EditTemplate command. The command's parameter is the template id,
 * which becomes the view's activation state.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.PrintTemplateEditor
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class PrintTemplateEditorModule : Module
    {
        /// <summary>
        /// Lazy postpones resolving the controller until the command first runs.
        /// </summary>
        private readonly System.Lazy<IViewController> viewController;
        public const string ViewName = "PrintTemplateEditorView";

        [ImportingConstructor]
        public PrintTemplateEditorModule(System.Lazy<IViewController> viewController, IModuleSupport moduleSupport) : base(moduleSupport)
        {
            this.viewController = viewController;
        }

        public override void Initialize()
        {
            RegisterViewFactory<PrintTemplateEditorView, PrintTemplateEditorViewModel>(ViewName, "ModalDialogRegion");

            RegisterCommand(new PhoenixCommand(EditTemplate, o => true)
            {
                Id = "EditTemplate",
            });
        }

        public void EditTemplate(object parameter)
        {
            // A missing or non-string parameter becomes null, and
            // PrintTemplateEditorViewModel.Initialize treats null as "create a new template".
            var titlePageId = parameter as string;
            var state = titlePageId;
            viewController.Value.ActivateView(ViewName, applicationState: null, state: state);
        }

    }
}
