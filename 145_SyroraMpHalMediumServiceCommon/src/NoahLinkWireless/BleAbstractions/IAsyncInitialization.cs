/*
 * Exposes the task of an initialization started elsewhere, so callers can await it.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface IAsyncInitialization
{
    Task Initialization { get; }
}
