/*
 * Declares a lookup that returns raw bytes for a named driver.
 */
namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal interface INvramDriverProvider
    {
        byte[] GetDriverBytes(string driver);
    }
}
