/*
 * Writes one fitting session with three logged memory sessions into session storage, then reads it
 * back through the memory data manager and checks what each side yields. Two entries share model
 * Model-A and a start date, one on each side. A third, on the left, has model Model-B and starts
 * 30 days earlier. Storage and manager come from one provider, and the read relies on the write
 * having been committed first.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

public class DataLoggingTests
{
    private const string SessionId = "fitting-log";

    /// <summary>
    /// An instrument key holding only the internal model property, so the model string is the only
    /// thing that tells keys apart.
    /// </summary>
    private static HipcConfiguration Instrument(string model) => new HipcConfiguration { Properties = new PropertyBase[] { new StringProperty("HIPC.InternalInstrumentModel", model) } };

    /// <summary>
    /// Each logged session spans 14 days from start and has one program, P1. It carries usage
    /// averages of 10 for program use and 12 for wear, and a volume setting of 2 on P1. The
    /// assertions below read these values back.
    /// </summary>
    private static MemorySession Logged(string model, DateTime start, uint onTime) => new MemorySession
    {
        InstrumentId = Instrument(model),
        StartDate = start,
        EndDate = start.AddDays(14),
        LastSessionOnTime = onTime,
        Programs = new[] { new LoggingProgram { ProgramSlot = ProgramSlot.P1, ProgramTemplate = "PTM.ProgramTemplate.General" } },
        Usage = new UsageLogging
        {
            AverageProgramUsageTime = 10,
            AverageWearTime = 12,
            ProgramUseDistribution = new[] { new DataPoint { Id = "Program1Id", Value = 100 } },
        },
        VolumeControl = new[] { new VolumeControlLogging { AverageVolumeControlSetting = new[] { new DataPoint { Id = "P1", Value = 2 } } } },
    };

    [Fact]
    public void TheDataLoggedOnBothInstrumentsIsReadAsOneSessionWithItsSummaries()
    {
        var broker = new RecordingEventBroker();
        var provider = Composition.DataLoggingBusinessLogic(broker);
        var storage = provider.GetRequiredService<ISessionStorage>();
        var manager = provider.GetRequiredService<IMemoryDataManager>();
        var start = new DateTime(2026, 11, 2);
        Assert.True(storage.TryGetOrCreateSessionForWrite(SessionId, out var create));
        // The session is filled and committed inside the using block, before the write handle is
        // disposed.
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData>
            {
                Left = new InstrumentSelectionData { InstrumentKey = Instrument("Model-A") },
                Right = new InstrumentSelectionData { InstrumentKey = Instrument("Model-A") },
            };
            create.Session.MemorySessions = new[]
            {
                new Sideable<MemorySession> { Left = Logged("Model-A", start, 100) },
                new Sideable<MemorySession> { Right = Logged("Model-A", start, 90) },
                new Sideable<MemorySession> { Left = Logged("Model-B", start.AddDays(-30), 50) },
            };
            create.Commit();
        }

        var read = manager.GetMemoryData(SessionId);

        // Exactly one entry per side is expected, even though three memory sessions were written.
        var left = Assert.Single(read.Left);
        var right = Assert.Single(read.Right);
        Assert.Equal(start, left.StartDate);
        Assert.Equal(start, right.StartDate);
        // The 10 is Logged's AverageProgramUsageTime; the 2 and 12 below are its P1 volume setting
        // and AverageWearTime.
        Assert.Equal(10, Assert.Single(left.Summaries).AverageProgramUsageTime);
        Assert.Equal(2, left.SummaryAll.AverageVolumeControlUsage);
        Assert.Equal(12, left.SummaryAll.AverageWearingTime);
    }
}
