/*
 * Read-only view of session limits and remaining available sessions for daily, monthly and fitting
 * sessions. It also gives the session start, the last-cleared time and a contract version string.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

public interface ICountersLogInfo
{
    int MaxDailySessions { get; }

    int MaxMonthlySessions { get; }

    int MaxFittingSessions { get; }

    int AvailableDailySessions { get; }

    int AvailableMonthlySessions { get; }

    int AvailableFittingSessions { get; }
   
    DateTime SessionStart { get; }

    DateTime LastCleared { get; }

    string HiLogsContractVersion { get; }
}
