/*
 * Delegate for asynchronous handlers that take ReceiveControlAsyncEventArgs and return an
 * awaitable Task.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService
{
    public delegate Task ReceiveControlAsyncEventHandler(object sender, ReceiveControlAsyncEventArgs e);
}
