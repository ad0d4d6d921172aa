namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Resolves view models according to the application environment.
    /// </summary>
    public interface IViewModelResolver
    {
        /// <summary>
        /// Gets and configures the appropriated view model.
        /// </summary>
        /// <typeparam name="TViewModel">The view model type.</typeparam>
        /// <returns>Returns the appropriated view model for current application environment.</returns>
        TViewModel Resolve<TViewModel>();
    }
}
