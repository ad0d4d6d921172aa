/*
 * Supplies the controlled-state timeout as a plain integer.
 */
namespace Syrora.MpHal.ChipService;

public interface IControlledStateTimeoutProvider
{
    public int ControlledStateTimeout { get; }
}
