/*
 * Names filters a medium session can apply to communication errors.
 */
namespace Syrora.MpHal.ChipService
{
    public enum CommunicationErrorFilters
    {
        GattDisconnectsExpected = 0,
    }
}
