/*
 * Shows whatever object is the window's data context through a ViewModelPresenter, wrapping it in
 * a ViewModelPresenterContract on the way through a binding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Syrora.SoundStudio.UI.Infrastructure;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor.CustomerView
{
    /// <summary>
    /// The window beamed to a second screen for the customer: it shows the customer view of its data context.
    /// </summary>
    public class CustomerViewWindow : Window
    {
        public CustomerViewWindow()
        {
            Title = "Customer view";
            ShowInTaskbar = false;
            var presenter = new ViewModelPresenter();
            // A Binding with no path binds to the inherited DataContext itself, so each new data
            // context of the window reaches the presenter through the converter.
            presenter.SetBinding(ViewModelPresenter.ViewModelProperty, new Binding { Converter = new ToPresenterContract() });
            Content = presenter;
        }

        private sealed class ToPresenterContract : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // A null data context stays null, so the presenter gets no view model instead of
                // an empty contract.
                return value == null ? null : new ViewModelPresenterContract(value);
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Unwraps the contract; any value that is not a contract gives null.
                return (value as ViewModelPresenterContract)?.ViewModel;
            }
        }
    }
}
