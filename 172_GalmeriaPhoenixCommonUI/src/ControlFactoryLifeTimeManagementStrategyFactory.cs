/*
 * Picks the lifetime strategy for a ControlFactory from its LifeTimeManagement value: Popup and
 * VisibilityBased map to their own strategies, and any other value maps to the default, which
 * activates at once.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public class ControlFactoryLifeTimeManagementStrategyFactory 
    {
        private readonly ControlFactory controlFactory;

        public ControlFactoryLifeTimeManagementStrategyFactory(ControlFactory controlFactory)
        {
            this.controlFactory = controlFactory;
        }

        public IControlFactoryLifeTimeManagementStrategy Strategy
        {
            // Each read builds a new instance from the current value, so reading twice yields two
            // separate strategies.
            get
            {
                switch (controlFactory.LifeTimeManagement)
                {
                    case ControlFactoryLifeTimeManagement.Popup:
                        return new ControlFactoryLifeTimeManagementPopupStrategy(controlFactory);
                    case ControlFactoryLifeTimeManagement.VisibilityBased:
                        return new VisibilityBasedControlFactoryLifeTimeManagement(controlFactory);

                    default:
                        return new ControlFactoryLifeTimeManagementDefaultStrategy(controlFactory);
                }
            }
        }
    }
}
