/*
 * Supplies a native message handle and must be disposed when it is no longer needed.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro
{
    public interface IMessageHandleProvider : IDisposable
    {
        nint MessageHandle { get; }
    }
}
