/*
 * Delegate for asynchronous handlers that take ReceivePackageAsyncEventArgs and return an
 * awaitable Task.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService
{
    public delegate Task ReceivePackageAsyncEventHandler(object sender, ReceivePackageAsyncEventArgs e);
}
