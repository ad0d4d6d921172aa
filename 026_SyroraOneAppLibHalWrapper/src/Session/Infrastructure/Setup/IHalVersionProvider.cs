/*
 * Supplies the HAL version and the HI configuration version as strings, synchronously.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Setup;

public interface IHalVersionProvider
{
    string GetHalVersion();

    string GetHiConfigurationVersion();
}
