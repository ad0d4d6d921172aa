using System;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Base of the views: a user control whose data context is its view model; it tells when it becomes active and
    /// hands closing questions and cleanup to the view model.
    /// </summary>
    public class PhoenixViewBase : UserControl, IView, IRenderPerformanceMeasurable, IViewLifetimeManagement, Prism.IActiveAware, IAdditionalAutomationContentAware
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(PhoenixViewBase), new PropertyMetadata(null, OnTitleChanged));

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(PhoenixViewBase), new PropertyMetadata(false, OnIsActiveChanged));

        public event EventHandler IsActiveChanged;

        public event EventHandler TitleChanged;

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public virtual bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public IViewModel ViewModel
        {
            get => DataContext as IViewModel;
            set => DataContext = value;
        }

        public bool LogicalChildrenHidden { get; set; }

        public virtual bool IsBusy()
        {
            return ViewModel?.IsBusy() ?? false;
        }

        public virtual bool CanClose(string[] statesToEnter)
        {
            return ViewModel?.CanClose(statesToEnter) ?? true;
        }

        public virtual void CleanupAfterClosing()
        {
            ViewModel?.CleanupAfterClosing();
        }

        // The hosts the views were placed in, by view name (the reusable part controller registers each view it places).
        private static readonly System.Collections.Generic.Dictionary<string, IHost> viewHosts = new();

        /// <summary>
        /// Registers this view as placed in <paramref name="host"/> under its name (179's TaskPaneView overrides it).
        /// </summary>
        public virtual void Register(IHost host)
        {
            if (!string.IsNullOrEmpty(Name))
            {
                viewHosts[Name] = host;
            }
        }

        /// <summary>
        /// Takes the view registered under <paramref name="viewName"/> out of its host, when that host still shows it.
        /// </summary>
        protected void RemoveRegisteredView(string viewName)
        {
            if (viewName != null && viewHosts.Remove(viewName, out var host) && host.View?.Name == viewName)
            {
                host.Destroy();
            }
        }

        // The providers of extra automation content the placeable-content behavior registers with its view; the view's
        // automation peer exposes their items beside its own children.
        private readonly System.Collections.Generic.List<IAdditionalAutomationContentItemsProvider> placeableContentItemsProviders = new();

        void IAdditionalAutomationContentAware.RegisterPlaceableContentItemsProvider(IAdditionalAutomationContentItemsProvider placeableContentItemsProvider)
        {
            placeableContentItemsProviders.Add(placeableContentItemsProvider);
        }

        void IAdditionalAutomationContentAware.UnregisterPlaceableContentItemsProvider(IAdditionalAutomationContentItemsProvider placeableContentItemsProvider)
        {
            placeableContentItemsProviders.Remove(placeableContentItemsProvider);
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new AdditionalContentAwareUserControlAutomationPeer(this, placeableContentItemsProviders);
        }

        private static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (PhoenixViewBase)d;
            view.TitleChanged?.Invoke(view, EventArgs.Empty);
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (PhoenixViewBase)d;
            view.IsActiveChanged?.Invoke(view, EventArgs.Empty);
        }
    }
}
