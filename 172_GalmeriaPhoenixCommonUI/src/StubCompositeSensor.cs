/*
 * A composite sensor that accepts Add calls and ignores the item, name and description.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.CommonUI
{
    internal class StubCompositeSensor : ICompositeSensor
    {
        public void Add<T>(T item, string sensorName, string description = null)
        {
        }
    }
}
