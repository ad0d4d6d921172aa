/*
 * Code-behind for the main installer window, which wraps the model in a MainViewModel and routes
 * window closing to that view model's Cancel.
 */
using Phoenix.Bootstrapper;
using Phoenix.Mvvm;
using System.ComponentModel;
using System.Resources;
using System.Windows;

namespace Phoenix.BrandBootstrapper
{
    /// <summary>
    /// Interaction logic for BrandMainView.xaml
    /// </summary>
    public partial class BrandMainView : Window
    {
        public BrandMainView(MainModel newModel)
        {
            // The DataContext is assigned before InitializeComponent, so it is already in place
            // when the XAML content is built.
            DataContext = new MainViewModel(newModel);
            
            InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (DataContext is MainViewModel viewModel)
            {
                // During installation the close is always vetoed, and answering Yes only requests
                // a cancel, so the window stays open.
                if (viewModel.CurrentViewState == ViewStates.Installing)
                {
                    e.Cancel = true;
                    string cancelInstallationMessage = PhoenixStringProviderExtension.GetString("String.CancelInstallation.Text");
                    string cancelInstallationHeader = PhoenixStringProviderExtension.GetString("String.CancelInstallation.Header");

                    if (MessageBox.Show(cancelInstallationMessage, cancelInstallationHeader, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        viewModel.Cancel();
                    }
                }
                else
                {
                    // In any other state the close goes ahead, with Cancel called first.
                    viewModel.Cancel();
                }
            }
        }
    }
}
