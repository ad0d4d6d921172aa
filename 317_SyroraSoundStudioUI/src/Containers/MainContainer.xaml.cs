/*
 * Code-behind for a user control that runs a split-view shell. It keeps the pane's open state in
 * step with a view model held in DataContext. Button clicks and search-box focus become view-model
 * navigation commands. A finished navigation closes the pane when it floats in overlay mode. Each
 * activation calls OnOpen and wires the navigation and focus handlers. The disposable it registers
 * unwires them and calls OnClose on deactivation.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ReactiveUI;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Controls;

namespace Syrora.SoundStudio.UI.Containers
{
	/// <summary>
	/// Interaction logic for MainContainer.xaml
	/// </summary>
    [Component(Lifecycle.Transient, Ownership.External)]
    [ExcludeFromCodeCoverage]
	public partial class MainContainer : UserControl, IViewFor<MainContainerVm>, IActivatable
    {
	    public MainContainer()
		{
			InitializeComponent();

		    // This runs before the value-change hook below is attached, so the first open does not
		    // reach OnShellSplitViewIsPaneOpenChanged.
		    ShellSplitView.IsPaneOpen = true;
		    
		    // FromProperty can return null, and the ?. then skips the hook. Once attached, it
		    // fires on every change of IsPaneOpen, including changes made by this class. So any
		    // handler that sets IsPaneOpen to false also ends up calling ClosePanes.
		    DependencyPropertyDescriptor.FromProperty(SplitView.IsPaneOpenProperty, typeof(SplitView))?.AddValueChanged(ShellSplitView, OnShellSplitViewIsPaneOpenChanged);

		    SplitViewSearchTextBox.GotFocus += OnSplitViewSearchTextBoxGotFocus;
		    SplitViewSearchTextBox.GotKeyboardFocus += OnSplitViewSearchTextBoxGotFocus;
            
            this.WhenActivated(disposables =>
            {
                ViewModel.OnOpen();

                // Re-attach handlers detached on a previous deactivation, without doubling them.
                ViewModel.NavigationToPageProcessed -= OnViewModelNavigationToPageProcessed;
                ViewModel.NavigationToPageProcessed += OnViewModelNavigationToPageProcessed;
                SplitViewSearchTextBox.GotFocus -= OnSplitViewSearchTextBoxGotFocus;
                SplitViewSearchTextBox.GotFocus += OnSplitViewSearchTextBoxGotFocus;
                SplitViewSearchTextBox.GotKeyboardFocus -= OnSplitViewSearchTextBoxGotFocus;
                SplitViewSearchTextBox.GotKeyboardFocus += OnSplitViewSearchTextBoxGotFocus;

                // ViewModel is read again when this runs, so it acts on whatever DataContext holds
                // at deactivation.
                disposables(Disposable.Create(() =>
                {
                    ViewModel.NavigationToPageProcessed -= OnViewModelNavigationToPageProcessed;
                    ViewModel.OnClose();

                    // Unsubscribe from search events (redirecting focus stuff to search pane in view model)
                    SplitViewSearchTextBox.GotFocus -= OnSplitViewSearchTextBoxGotFocus;
                    SplitViewSearchTextBox.GotKeyboardFocus -= OnSplitViewSearchTextBoxGotFocus;
                })
                );
            });
		}

        public MainContainerVm ViewModel
	    {
	        get { return DataContext as MainContainerVm; }
	        set
	        {
                // Detaching from the old view model first stops a replaced view model from still
                // calling into this view.
                if (ViewModel != null)
                {
                    ViewModel.NavigationToPageProcessed -= OnViewModelNavigationToPageProcessed;
                }

                DataContext = value;

                if (value != null)
                {
                    value.NavigationToPageProcessed += OnViewModelNavigationToPageProcessed;
                }
	        }
	    }
        #region IViewFor<MainContainerVm> Implementation
        object IViewFor.ViewModel
        {
            get { return ViewModel; }
            // A value that is not a MainContainerVm becomes null, which clears DataContext and
            // detaches the old handler.
            set { ViewModel = value as MainContainerVm; }
        }
        #endregion


        private void OnShellSplitViewIsPaneOpenChanged(object sender, EventArgs e)
		{
            if (!ShellSplitView.IsPaneOpen)
            {
                // User closed pane. Consider us not in search mode anymore.
                ViewModel.ClosePanes();
            }
        }

		private void OnMenuButtonClicked(object sender, RoutedEventArgs e)
		{
		    ShellSplitView.IsPaneOpen = !ShellSplitView.IsPaneOpen;
		}

        private void OnSplitViewSearchButtonClick(object sender, RoutedEventArgs e)
		{
            // The button toggles: a second press while the search pane is current closes both the
            // pane and the search mode.
            if (ViewModel.IsSearchPaneCurrent)
            {
                ShellSplitView.IsPaneOpen = false;
                ViewModel.ClosePanes();
            }
            else
            {
                ShellSplitView.IsPaneOpen = true;
                SplitViewSearchTextBox.SelectAll();
                SplitViewSearchTextBox.Focus();
                ViewModel.NavigateToSearchPaneCommand.Execute(null);
		    }
		}

		private void OnSplitViewSearchTextBoxGotFocus(object sender, RoutedEventArgs e)
		{
			// Focus reaching the box while another pane is current switches to the search pane.
			// When the search pane is already current, nothing happens, so the handler does not
			// loop on its own Focus call.
			if (!ViewModel.IsSearchPaneCurrent)
			{
                // Focus in search box only allowed if search pane is current pane (to avoid search box funny focus when resizing)
                SplitViewSearchTextBox.Focus();
                ViewModel.NavigateToSearchPaneCommand.Execute(null);
            }
		}
        
	    private void OnSplitViewBackgroundMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ShellSplitView.IsPaneOpen = !ShellSplitView.IsPaneOpen;
		}

        private void OnViewModelNavigationToPageProcessed(object sender, EventArgs e)
        {
            // Invoke runs the check on the control's dispatcher thread and waits for it. This lets
            // the event be raised from any thread.
            Dispatcher.Invoke(() =>
            {
                if (ShellSplitView.IsPaneOpen && ShellSplitView.DisplayMode == SplitViewDisplayMode.Overlay)
                {
                    ShellSplitView.IsPaneOpen = false;
                }
            });
        }

        private void OnAdaptiveSizeChanged(object sender, EventArgs<AdaptiveLayoutSize> e)
        {
            if (ViewModel == null || ShellSplitView == null)
            {
                return;
            }

            // Sizes compare by enum order. Any size below SplitView forces the pane closed, and
            // any other size reopens it.
            if (e.Value < AdaptiveLayoutSize.SplitView)
            {
                // Close pane because it not possible to open (no space)
                ViewModel.ClosePanes();
                ShellSplitView.IsPaneOpen = false;
            }
            else
            {
                ShellSplitView.IsPaneOpen = true;
            }
        }

        private void OnSplitViewAddSceneButtonClick(object sender, RoutedEventArgs e)
        {
            // Panes are closed before navigating, so the scene-add page does not open under a
            // leftover pane.
            ViewModel.ClosePanes();
            CloseShellSplitViewPaneIfInOverlayMode();
            ViewModel.NavigateToSceneAddPageCommand.Execute(null);
        }

        private void CloseShellSplitViewPaneIfInOverlayMode()
        {
            if (ShellSplitView.IsPaneOpen && ShellSplitView.DisplayMode == SplitViewDisplayMode.Overlay)
            {
                ShellSplitView.IsPaneOpen = false;
            }
        }

        private void OnContentOverlayRectangleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the content overlay dismisses the floating pane and leaves pane mode in
            // the view model.
            ShellSplitView.IsPaneOpen = false;
            ViewModel.ClosePanes();
        }

        private void OnSplitViewScenesPaneButtonClick(object sender, RoutedEventArgs e)
        {
            ViewModel.NavigateToScenesPaneCommand.Execute(null);
        }
    }
}
