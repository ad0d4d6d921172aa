using System;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Placeholder in a view's XAML for a view registered by name (<see cref="ViewName"/>): when its
    /// <see cref="LifeTimeManagement"/> strategy says so (on load, when visible, when its popup opens) it has the
    /// reusable part controller create the view and shows it as its content; on unload the view is closed.
    /// </summary>
    public class ControlFactory : ContentControl, IHost
    {
        public static readonly DependencyProperty ViewNameProperty =
            DependencyProperty.Register(nameof(ViewName), typeof(string), typeof(ControlFactory), new PropertyMetadata(null, OnViewNameChanged));

        public static readonly DependencyProperty LifeTimeManagementProperty =
            DependencyProperty.Register(nameof(LifeTimeManagement), typeof(ControlFactoryLifeTimeManagement), typeof(ControlFactory),
                new PropertyMetadata(ControlFactoryLifeTimeManagement.Default));

        private readonly Lazy<IReusablePartController> reusablePartController;

        public ControlFactory() : this(LazyServiceLocator.GetInstance<IReusablePartController>())
        {
        }

        internal ControlFactory(Lazy<IReusablePartController> reusablePartController)
        {
            this.reusablePartController = reusablePartController;
            Focusable = false;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public string ViewName
        {
            get => (string)GetValue(ViewNameProperty);
            set => SetValue(ViewNameProperty, value);
        }

        public ControlFactoryLifeTimeManagement LifeTimeManagement
        {
            get => (ControlFactoryLifeTimeManagement)GetValue(LifeTimeManagementProperty);
            set => SetValue(LifeTimeManagementProperty, value);
        }

        /// <summary>
        /// The view shown, i.e. the content when it is a view.
        /// </summary>
        public IView View
        {
            get => Content as IView;
            set => Content = value;
        }

        /// <summary>
        /// Creates and shows the view named <see cref="ViewName"/>, unless it is shown already.
        /// </summary>
        public void ActivateView()
        {
            if (string.IsNullOrEmpty(ViewName) || View?.Name == ViewName || reusablePartController?.Value == null)
            {
                return;
            }

            reusablePartController.Value.ActivateView(ViewName, this, PhoenixStringExtension.GetLocale(this));
        }

        public void Destroy()
        {
            Content = null;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            new ControlFactoryLifeTimeManagementStrategyFactory(this).Strategy.Apply();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (View != null)
            {
                reusablePartController?.Value?.CloseView(this);
            }
        }

        private static void OnViewNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var controlFactory = (ControlFactory)d;
            if (controlFactory.View != null)
            {
                controlFactory.reusablePartController?.Value?.CloseView(controlFactory);
                controlFactory.ActivateView();
            }
        }
    }
}
