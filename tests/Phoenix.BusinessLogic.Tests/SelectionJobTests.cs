/*
 * Checks that the selection engine judges a newly selected instrument compatible with the current
 * one by its release package version. Every instrument shares the same HIPC properties and differs
 * only in ReleasePackageVersion, so that version is the only thing that can decide the result per
 * side.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class SelectionJobTests
{
    /// <summary>
    /// Version.Parse throws on a malformed string, so each argument must be a valid version such as
    /// "2.1.0".
    /// </summary>
    private static SelectedInstrument Instrument(string releasePackage) => new()
    {
        InstrumentId = new HipcConfiguration
        {
            Properties = new PropertyBase[]
            {
                new StringProperty { Name = "HIPC.InternalInstrumentModel", Value = "HIPC.InternalInstrumentModel.Model1" },
                new StringProperty { Name = "HIPC.Style", Value = "HIPC.Style.MiniRITE" },
                new StringProperty { Name = "HIPC.BatterySize", Value = "HIPC.BatterySize.Size312" },
                new StringProperty { Name = "HIPC.FittingLevel", Value = "HIPC.FittingLevel.Level85" },
                new VersionProperty { Name = "ReleasePackageVersion", Value = Version.Parse(releasePackage) },
            },
        },
    };

    [Fact]
    public void ANewSelectionIsCompatibleWithinTheSameMajorReleasePackage()
    {
        using var provider = PrescriptionComposition.Compose(new System.Xml.Linq.XElement("ProdRegs"), new Dictionary<string, string[]>(),
            services => services.AddSingleton<Galmeria.Phoenix.BusinessLogic.EventBroker.IFittingEngineEventBroker>(new ClientJobTests.RecordingEventBroker()));
        var current = new Sideable<SelectedInstrument> { Left = Instrument("2.1.0"), Right = Instrument("2.1.0") };
        // Left goes from 2.1.0 to 2.3.0 within major version 2 and is expected compatible. Right
        // goes from 2.1.0 to 3.0.0 and is expected incompatible.
        var selected = new Sideable<SelectedInstrument> { Left = Instrument("2.3.0"), Right = Instrument("3.0.0") };

        var compatible = provider.GetRequiredService<IInstrumentSelectionEngine>().AreSelectionsCompatible(current, selected, false);

        Assert.True(compatible.Left);
        Assert.False(compatible.Right);
    }
}
