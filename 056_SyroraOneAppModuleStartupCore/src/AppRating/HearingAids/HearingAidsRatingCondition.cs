/*
 * Checks that the selected hearing instruments qualify for a rating prompt. The battery must be
 * rechargeable when required, the firmware HD generation must meet the minimum, and the program
 * list must be non-empty and free of excluded program kinds. The checks short-circuit in that
 * order, so the program stream is awaited only when the two synchronous device checks pass. Device
 * data comes from the session tracker's current state at call time.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using ReactiveUI;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace Syrora.OneApp.Module.Startup.Core.AppRating.HearingAids;

public sealed class HearingAidsRatingCondition : IAppRatingCondition
{
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IProgramManager _programManager;
    private readonly IAppLogger<HearingAidsRatingCondition> _logger;
    /// <summary>
    /// Upper bound on waiting for the first program list; a timeout counts as a failed condition.
    /// </summary>
    private static readonly TimeSpan AppRatingAvailableProgramsTimeout = TimeSpan.FromSeconds(5);

    public HearingAidsRatingCondition(
        ISessionStateTracker sessionStateTracker,
        IProgramManager programManager,
        IAppLogger<HearingAidsRatingCondition> logger
    )
    {
        _sessionStateTracker = sessionStateTracker;
        _programManager = programManager;
        _logger = logger;
    }

    public async Task<bool> IsMet(AppRatingParameters parameters)
    {
        _logger.Debug("Checking hearing aids condition for app rating");
        var result = IsBatteryRechargeable(parameters)
                     && IsHdGenerationSupported(parameters)
                     && await AreHearingAidsProgramsValid(parameters);
        _logger.LogConditionStatus(result);
        return result;
    }

    private async Task<bool> AreHearingAidsProgramsValid(AppRatingParameters parameters)
    {
        try
        {
            // Takes only the first emitted list, so a stream that does not emit within five
            // seconds raises a timeout on the task-pool scheduler, caught below.
            var areProgramsValid = await _programManager.ProgramListStream
                .FirstAsync()
                .Timeout(AppRatingAvailableProgramsTimeout, RxApp.TaskpoolScheduler)
                .Select(x => AreProgramsValid(x, parameters))
                .ToTask();
            
            return areProgramsValid;
        }
        catch
        {
            // Any failure, timeout included, is treated as not met rather than propagated to the
            // caller.
            _logger.Debug("Could not collect data from HI");
            return false;
        }
    }

    private bool AreProgramsValid(IReadOnlyList<HearingAidProgram> programs, AppRatingParameters parameters)
    {
        if (programs.IsNullOrEmpty())
        {
            return false;
        }

        // Each exclusion applies only when its parameter flag is set; otherwise tinnitus or TV
        // streamer programs are allowed.
        if (parameters.NoTinnitusProgramsRequired && programs.Any(x => x.IsTinnitus))
        {
            return false;
        }

        if (parameters.NoTvaRequired && programs.Any(x => x.ProgramCategory == ProgramCategory.TelevisionStreamer))
        {
            return false;
        }

        return true;
    }

    private bool IsBatteryRechargeable(AppRatingParameters parameters)
    {
        if (!parameters.RechargeableHiRequired)
        {
            return true;
        }

        var batteryType = GetBatteryType();
        var isRechargeable = batteryType == BatteryType.Rechargeable;
        _logger.Debug($"Hearing aids battery type: {batteryType}, is rechargeable: {isRechargeable}");
        return isRechargeable;
    }

    private bool IsHdGenerationSupported(AppRatingParameters parameters)
    {
        var hdGeneration = GetHdGeneration();
        // A missing generation fails regardless of the minimum.
        var isSupported = hdGeneration is not null && hdGeneration >= parameters.RequiredMinimumHdGeneration;
        _logger.Debug($"Hearing aids HD generation: {hdGeneration}, minimum supported: {parameters.RequiredMinimumHdGeneration}, is supported: {isSupported}");
        return isSupported;
    }

    private BatteryType? GetBatteryType()
    {
        return _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetBatteryType();
    }

    private Version? GetHdGeneration()
    {
        // The left instrument's firmware is preferred; the right one is used only when the left is
        // absent or has no generation.
        return _sessionStateTracker.CurrentState.SelectedHearingInstruments.Left?.FirmwareData.HdGenerationVersion
            ?? _sessionStateTracker.CurrentState.SelectedHearingInstruments.Right?.FirmwareData.HdGenerationVersion;
    }
}
