/*
 * The Hold, Continue and Reset contract that IMeasurementContext exposes twice.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal interface IExecutionHolder
    {
        void Hold();
        void Continue();
        void Reset();
    }
}
