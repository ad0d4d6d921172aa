/*
 * Exposes an optional supervision timeout, where null means no value is configured.
 */
namespace Syrora.MpHal.MediumService
{
    public interface IMediumConfiguration
    {
        public int? SupervisionTimeout { get; }
    }
}
