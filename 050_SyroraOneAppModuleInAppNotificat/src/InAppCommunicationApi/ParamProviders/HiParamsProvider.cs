/*
 * Supplies the hearing-instrument values for the notification request from the current session
 * state and program list. Every string getter first checks that some instrument is paired and
 * activated. If not, it returns the status text instead of data, and the program query returns
 * false with -1 counts. Three of the boolean getters return false regardless of state.
 */
using System.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

namespace Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.ParamProviders;

/// <inheritdoc />
public class HiParamsProvider : IHiParamsProvider
{
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IProgramManager _programManager;

    /// <summary>
    /// Initializes a new instance of the <see cref="HiParamsProvider"/> class.
    /// </summary>
    /// <param name="sessionStateTracker">Session State Tracker Service.</param>
    /// <param name="programManager">Service used to read hearing aid programs.</param>
    public HiParamsProvider(
        ISessionStateTracker sessionStateTracker,
        IProgramManager programManager)
    {
        _sessionStateTracker = sessionStateTracker;
        _programManager = programManager;
    }

    /// <summary>
    /// Returns a fixed false whatever the session state.
    /// </summary>
    public bool GetIsHfEnabled()
    {
        return false;
    }

    public bool GetIsIftttEnabled()
    {
        return false;
    }

    public string GetHearingInstrumentModel()
    {
        // When no instrument is paired or activated, the status text "Not Paired" or "Not
        // Connected" is itself returned as the model value.
        if (!VerifyConnectionStatus(out string errorStatus))
        {
            return errorStatus;
        }

        // Gives "Unknown" when there is no single selected instrument or it has no identification
        // data.
        return _sessionStateTracker.CurrentState.GetSingleSelectedInstrument()?.IdentificationData?.ModelNumberString ?? "Unknown";
    }

    public string GetHearingInstrumentFirmware()
    {
        if (!VerifyConnectionStatus(out string errorStatus))
        {
            return errorStatus;
        }

        return _sessionStateTracker.CurrentState.GetSingleSelectedInstrument()?.FirmwareData.FirmwareRevisionString ?? "Unknown";
    }

    public string GetHearingInstrumentSoftware()
    {
        if (!VerifyConnectionStatus(out string errorStatus))
        {
            return errorStatus;
        }

        return _sessionStateTracker.CurrentState.GetSingleSelectedInstrument()?.FirmwareData.SoftwareRevisionString ?? "Unknown";
    }

    public string GetHearingInstrumentMarketingStyle()
    {
        if (!VerifyConnectionStatus(out string errorStatus))
        {
            return errorStatus;
        }

        return _sessionStateTracker.CurrentState.GetSingleSelectedInstrument()?.MarketingStyle ?? "Unknown";
    }

    public bool GetIsMyClinicEnabled()
    {
        return false;
    }

    /// <summary>
    /// Paired means the session has at least one selected instrument, and connected means at least
    /// one instrument has an ActivatedStatus.
    /// </summary>
    private bool IsAnyHearingInstrumentPaired => _sessionStateTracker.CurrentState.SelectedHearingInstruments.HasAnyHi;

    private bool IsAnyHearingInstrumentActivated => _sessionStateTracker.CurrentState.AnyStatusIs<ActivatedStatus>();

    /// <summary>
    /// Verify connection status of HI.
    /// </summary>
    /// <param name="errorStatus">Error text if the HI is not paired or not connected. Otherwise it is empty.</param>
    /// <returns>True if both paired and connected. Otherwise, False.</returns>
    private bool VerifyConnectionStatus(out string errorStatus)
    {
        // Pairing is checked first, so an unpaired session always reports "Not Paired", never "Not
        // Connected".
        if (!IsAnyHearingInstrumentPaired)
        {
            errorStatus = "Not Paired";
            return false;
        }

        if (!IsAnyHearingInstrumentActivated)
        {
            errorStatus = "Not Connected";
            return false;
        }

        errorStatus = string.Empty;
        return true;
    }

    public async Task<ProgramParams> GetProgramParamsAsync()
    {
        if (!VerifyConnectionStatus(out _))
        {
            // The -1 counts mark the case where no instrument is connected, which 0 would not tell
            // apart from having no programs.
            return new(false, -1, -1);
        }

        // The program list is a synchronous property wrapped in a completed task, so the await
        // does not yield.
        var availablePrograms = await Task.FromResult(_programManager.CurrentProgramList);

        var hasTva = availablePrograms.Any(p =>
            p.ProgramCategory == ProgramCategory.TelevisionStreamer);

        // Tinnitus programs are left out of the generic count, and every tinnitus program counts
        // toward the TSG count whatever its category. For example, programs [General, General
        // tinnitus, TelevisionStreamer] give hasTva true, generic 1 and TSG 1.
        var genericProgramCount = availablePrograms.Count(p =>
            p.ProgramCategory == ProgramCategory.General && !p.IsTinnitus);

        // Counts every tinnitus program regardless of category.
        var tsgChannelCount = availablePrograms.Count(p =>
            p.IsTinnitus);

        return new(hasTva, genericProgramCount, tsgChannelCount);
    }
}
