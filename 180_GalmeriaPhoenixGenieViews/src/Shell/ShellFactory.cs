namespace Galmeria.Phoenix.GenieViews.Shell
{
    using System.Windows;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Creates the brand's shell, the application's main window: a <see cref="ShellView"/> with a new, initialized
    /// <see cref="ShellViewModel"/> (the bootstrapper's CreateShell asks for it before the modules are initialized).
    /// </summary>
    [Export(typeof(IShellFactory), IsSingleton = true)]
    public class ShellFactory : IShellFactory
    {
        private readonly ShellViewModel.Factory shellViewModelFactory;

        [ImportingConstructor]
        public ShellFactory(ShellViewModel.Factory shellViewModelFactory)
        {
            this.shellViewModelFactory = shellViewModelFactory;
        }

        public DependencyObject CreateShell()
        {
            var viewModel = this.shellViewModelFactory();
            viewModel.Initialize();
            return new ShellView { ViewModel = viewModel };
        }
    }
}
