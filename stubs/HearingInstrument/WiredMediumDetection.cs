// Stand-in for the detection of the wired programming medium the hearing-instrument stand-in is attached to (no programming device is plugged in here).
using Syrora.MpHal.MediumService;

namespace HearingInstrument.StandIn
{
    /// <summary>
    /// Medium detection of a host with one wired programming medium: a scan reports it, monitoring
    /// reports it available, and it has no firmware to upgrade.
    /// </summary>
    public sealed class WiredMediumDetection : IMediumDetection
    {
        private readonly string name;
        private readonly string connectionString;

        public WiredMediumDetection(string name = "Wired", string connectionString = "Name=Wired;SerialNo=7")
        {
            this.name = name;
            this.connectionString = connectionString;
        }

        public Task DetectMediumsAsync(IMediumDetectionCallbackHandler handler, ScanMethod scanMethod, CancellationTokenSource cancellationTokenSource, params string[] mediums)
        {
            handler.DetectStatusChanged(MediumDetectStatus.Started);
            if (cancellationTokenSource?.IsCancellationRequested == true)
            {
                handler.DetectStatusChanged(MediumDetectStatus.Aborted);
                return Task.CompletedTask;
            }

            // A scan limited to named mediums reports the wired medium only when it is asked for.
            if (mediums == null || mediums.Length == 0 || mediums.Contains(name, StringComparer.OrdinalIgnoreCase))
            {
                handler.MediumDetected(name, name, false, true, connectionString, new Dictionary<string, string> { ["Protocol"] = "PIF2" });
            }

            handler.DetectStatusChanged(MediumDetectStatus.Completed);
            return Task.CompletedTask;
        }

        public void StartMonitoringAvailableMediums(IMediumAvailabilityCallbackHandler handler)
        {
            handler.AvailabilityChanged(new ProgrammingMedium
            {
                Name = name,
                MediumType = name,
                AvailabilityStatus = true,
                SupportsWiredProgramming = true,
                ConnectionString = connectionString,
                MediumProperties = new Dictionary<string, string> { ["Protocol"] = "PIF2" }
            });
        }

        public void StopMonitoringAvailableMediums(IMediumAvailabilityCallbackHandler handler)
        {
        }

        public Task UpgradeMediumAsync(IMediumUpgradeCallbackHandler handler, string mediumConnectionString)
        {
            handler.UpgradeError("MediumUpgradeNotSupported", $"The medium {mediumConnectionString} has no firmware to upgrade.");
            return Task.CompletedTask;
        }

        public void Dispose()
        {
        }
    }
}
