/*
 * One unit of a measurement run, created by IStepFactory and run through Perform.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal interface IMeasurementStep
    {
        void Perform();
    }
}
