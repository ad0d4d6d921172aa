/*
 * Awaitable event delegate taking sender, contravariant args and a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common;

public delegate Task AsyncEventHandler<in T>(object? sender, T args, CancellationToken cancellationToken);
