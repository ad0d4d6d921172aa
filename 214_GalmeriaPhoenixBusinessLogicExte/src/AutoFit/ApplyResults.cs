/*
 * Holds a single settable flag telling callers whether instruments were affected.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal class ApplyResults
    {
        public bool WereInstrumentsAffected { get; set; }
    }
}
