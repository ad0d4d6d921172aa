using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Defines required methods to set the life time management strategy
    /// of a <see cref="ControlFactory"/>.
    /// </summary>
    public interface IControlFactoryLifeTimeManagementStrategy
    {
        /// <summary>
        /// Applies a strategy to the properties of <see cref="ControlFactory.Owner"/>.
        /// </summary>
        void Apply();
    }
}
