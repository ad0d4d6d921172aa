/*
 * Fallback lifetime strategy: Apply activates the factory's view at once, without waiting on popup
 * or visibility events.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public class ControlFactoryLifeTimeManagementDefaultStrategy : IControlFactoryLifeTimeManagementStrategy
    {
        private readonly ControlFactory controlFactory;

        public ControlFactoryLifeTimeManagementDefaultStrategy(ControlFactory controlFactory)
        {
            this.controlFactory = controlFactory;
        }

        public void Apply()
        {
            controlFactory.ActivateView();
        }
    }
}
