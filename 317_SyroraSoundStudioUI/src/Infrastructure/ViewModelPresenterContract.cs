namespace Syrora.SoundStudio.UI.Infrastructure
{
    /// <summary>
    /// What a <see cref="ViewModelPresenter"/> shows: a view model and the contract of the view to show it with.
    /// </summary>
    public sealed class ViewModelPresenterContract
    {
        public ViewModelPresenterContract(object viewModel, string viewContract = null)
        {
            ViewModel = viewModel;
            ViewContract = viewContract;
        }

        public object ViewModel { get; }

        public string ViewContract { get; }
    }
}
