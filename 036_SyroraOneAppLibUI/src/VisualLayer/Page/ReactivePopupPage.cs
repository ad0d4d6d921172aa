/*
 * Base Mopups popup whose bindable ViewModel is mirrored into BindingContext on every change, so
 * XAML bindings and ReactiveUI's IViewFor share one object. Background taps and the back button
 * both route to GoBack, which runs GoBackCommand at most once per page instance.
 */
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Microsoft.Maui.Controls;
using Mopups.Pages;
using ReactiveUI;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Page;

public abstract class ReactivePopupPage<TViewModel> : PopupPage, IViewFor<TViewModel>
    where TViewModel : ReactiveObject
{
    public static readonly BindableProperty ViewModelProperty =
        BindableProperty.Create(nameof(ViewModel),
            typeof(TViewModel),
            typeof(ReactivePopupPage<TViewModel>),
            null,
            BindingMode.TwoWay,
            null,
            OnViewModelChanged);

    /// <summary>
    /// Cleared on the first executed close, so repeated taps or back presses cannot run
    /// GoBackCommand again.
    /// </summary>
    private bool _canClosePopup = true;

    public TViewModel ViewModel
    {
        get => (TViewModel)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    object IViewFor.ViewModel
    {
        get => ViewModel;
        set => ViewModel = (TViewModel)value;
    }

    protected override bool OnBackgroundClicked()
    {
        GoBack();
        // Returning false stops Mopups from popping the page itself, leaving closing to
        // GoBackCommand.
        return false;
    }

    protected override bool OnBackButtonPressed()
    {
        GoBack();
        // Returning true marks the back press as handled, even when GoBack did nothing.
        return true;
    }

    protected void GoBack()
    {
        if (BindingContext is IContainBackButton canGoBack && canGoBack.IsGoBackEnabled)
        {
            if (_canClosePopup)
            {
                _canClosePopup = false;
                canGoBack.GoBackCommand.Execute(null);
            }
        }
    }

    private static void
        OnViewModelChanged(BindableObject bindableObject, object? oldValue,
            object? newValue) =>
        bindableObject.BindingContext = newValue;
}
