/*
 * How execution continues after a PerformanceStep, stored in FollowingExecutionMode.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.MobileDevice.Models;

public enum ExecutionMode
{
    Normal,
    WaitingForAnimation,
    WaitingForInteraction,
    Sequential,
    Parallel,
    Concurrent,
}
