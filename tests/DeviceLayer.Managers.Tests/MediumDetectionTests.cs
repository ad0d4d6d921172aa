/*
 * Tests the medium-detection manager's events. One test checks that a full scan reports the single
 * wired programming medium and moves the status from Started to Completed. The other starts a
 * second scan for the same session while the first is still running.
 */
using Syrora.MpHal.MediumDetectionManager;

namespace DeviceLayer.Managers.Tests;

public class MediumDetectionTests
{
    [Fact]
    public async Task Detection_reports_the_programming_device_to_the_session()
    {
        var manager = new Host().Get<IMediumDetectionManager>();
        var detected = new List<MediumDetectedEventArgs>();
        var states = new List<MediumDetectStatus>();
        manager.MediumDetected += (_, e) => detected.Add(e);
        manager.DetectStatusChanged += (_, e) => states.Add(e.Status);

        await manager.DetectMediumsAsync("session", DetectionScanMethod.FullScan);

        var medium = Assert.Single(detected);
        Assert.Equal(("session", "Wired", "Name=Wired;SerialNo=7"), (medium.SessionId, medium.ProgrammingMedium.Name, medium.ProgrammingMedium.ConnectionString));
        // Order matters: Started is raised before Completed.
        Assert.Equal([MediumDetectStatus.Started, MediumDetectStatus.Completed], states);
    }

    [Fact]
    public async Task A_second_detection_of_the_same_session_is_refused_while_one_runs()
    {
        var host = new Host();
        var manager = host.Get<IMediumDetectionManager>();
        Task second = null;
        manager.DetectStatusChanged += (_, e) =>
        {
            // The second == null check starts the nested detection only once. It is started from
            // inside the first scan's Started event, so the first scan is still running.
            if (e.Status == MediumDetectStatus.Started && second == null)
            {
                second = manager.DetectMediumsAsync("session", DetectionScanMethod.QuickScan);
            }
        };

        await manager.DetectMediumsAsync("session", DetectionScanMethod.FullScan);

        // Awaited only after the first scan finished; the nested call's task is expected to fault
        // with InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => second);
    }
}
