/*
 * One named, timed step of an application performance event. FollowingExecutionMode records how
 * execution continues after it. Values are stored without checks.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.MobileDevice.Models;

public sealed class PerformanceStep
{
    public PerformanceStep(string name, double time, ExecutionMode followingExecutionMode)
    {
        this.Name = name;
        this.Time = time;
        this.FollowingExecutionMode = followingExecutionMode;
    }

    public string Name { get; }

    public double Time { get; }

    public ExecutionMode FollowingExecutionMode { get; }
}
