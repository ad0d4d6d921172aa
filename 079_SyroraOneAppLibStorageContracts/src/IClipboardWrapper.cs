/*
 * Declares an asynchronous operation that copies given text to the clipboard.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts
{
    public interface IClipboardWrapper
    {
        Task CopyToClipboardAsync(string text);
    }
}
