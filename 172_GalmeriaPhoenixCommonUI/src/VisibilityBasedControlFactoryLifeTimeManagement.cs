/*
 * Activates the factory's view once it is visible. If Visibility is already Visible, Apply
 * activates it immediately. Otherwise activation waits for the first IsVisibleChanged event that
 * finds it Visible, after which the handler unsubscribes, so each Apply activates at most once.
 */
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public class VisibilityBasedControlFactoryLifeTimeManagement : IControlFactoryLifeTimeManagementStrategy
    {
        private readonly ControlFactory controlFactory;

        public VisibilityBasedControlFactoryLifeTimeManagement(ControlFactory controlFactory)
        {
            this.controlFactory = controlFactory;
        }

        public void Apply()
        {
            if (controlFactory.Visibility == Visibility.Visible)
            {
                controlFactory.ActivateView();
            }
            else
            {
                controlFactory.IsVisibleChanged += OnVisibilityChanged;
            }
        }

        /// <summary>
        /// IsVisibleChanged also fires when an ancestor's visibility changes, so the factory's own
        /// Visibility property is rechecked here.
        /// </summary>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (controlFactory.Visibility == Visibility.Visible)
            {
                controlFactory.IsVisibleChanged -= OnVisibilityChanged;
                controlFactory.ActivateView();
            }
        }
    }
}
