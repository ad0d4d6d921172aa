/*
 * Puts text on the system clipboard through the MAUI Clipboard API and returns that task for the
 * caller to await.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace Syrora.OneApp.Lib.Storage;

public sealed class ClipboardWrapper : IClipboardWrapper
{
  public Task CopyToClipboardAsync(string text)
  {
    return Clipboard.SetTextAsync(text);
  }
}
