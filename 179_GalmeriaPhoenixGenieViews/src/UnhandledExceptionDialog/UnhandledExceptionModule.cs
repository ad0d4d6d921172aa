namespace Galmeria.Phoenix.GenieViews.UnhandledExceptionDialog
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Module holding unhandled exception content
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class UnhandledExceptionModule : Module
    {
        [ImportingConstructor]
        public UnhandledExceptionModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        /// <summary>
        /// Overrides <see cref="Module.Initialize"/>. Registers the <see cref="UnhandledExceptionViewModel"/> and <see cref="UnhandledExceptionView"/>.
        /// </summary>
        public override void Initialize()
        {
            // The view is registered under the key "UnhandledExceptionView" in the modal dialog
            // region; callers showing the dialog must use this same key.
            this.RegisterViewFactory<UnhandledExceptionView, UnhandledExceptionViewModel>("UnhandledExceptionView", "ModalDialogRegion");
        }
    }
}
