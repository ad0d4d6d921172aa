/*
 * Checks that the general program's selectable rationales depend on the REUG measurement setup
 * stored for the client. The provider is composed for MiniRite with one template, one slot and two
 * rationales, NAL-NL2 and DSL. A left-instrument session is created. The local function stores a
 * measured REUG with a given setup and returns each rationale's IsSelectable for the single
 * available program.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class Reug90DegreeRationaleTests
{
    [Fact]
    public void AReugMeasuredAt90DegreesOnTheRealEarScreenLeavesOnlyTheDslRationalesSelectable()
    {
        using var provider = PrescriptionComposition.Compose(new System.Xml.Linq.XElement("ProdRegs"), new Dictionary<string, string[]>
            {
                ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
                ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
                ["FSVM.FittingRationale"] = new[] { "FVM.FittingRationale.NALNL2", "FVM.FittingRationale.DSL50aAdult" },
            }, null, ProductModels.MiniRite,
            services => services.AddSingleton<IFittingEngineEventBroker>(new ClientJobTests.RecordingEventBroker()));
        EnumValueJobTests.CreateSessionWithLeftInstrument(provider, "session-90");
        var clinicalData = provider.GetRequiredService<IClinicalDataManager>();
        // The program manager is resolved through DryIoc by its "Implementation" service key
        // rather than through GetRequiredService.
        var programs = DryIoc.Resolver.Resolve<IProgramManager>(provider, "Implementation");
        // The program manager's rationales of the general program after the REUG screen stored a measurement in the setup.
        bool[] SelectableAfterMeasuringIn(REUGMeasurementSetup setup)
        {
            var measured = new Spectrum { Frequencies = new double[] { 500, 1000, 2000, 4000 }, Values = new double[] { 2, 3, 12, 13 } };
            // Each call replaces the left REUG data, so the second assertion sees only the
            // 90-degree setup.
            clinicalData.SetClientREUGData("session-90", new Sideable<ClientREUGData>
            {
                Left = new ClientREUGData { Measured = new REUGData { Data = measured }, SelectedDataOrigin = RealEarDataOrigin.Measured, MeasurementSetup = setup },
            });
            // Single fails unless exactly one program is available, which follows from the one
            // template and one slot given to Compose.
            return programs.GetAvailablePrograms("session-90").Single().Rationales.Select(r => r.IsSelectable.Value).ToArray();
        }

        // At 0 degrees both rationales are selectable. At 90 degrees the first one returned turns
        // off and the second stays selectable.
        Assert.Equal(new[] { true, true }, SelectableAfterMeasuringIn(REUGMeasurementSetup.RealEar_MicrophonePointedToward0Degrees_BTE));
        Assert.Equal(new[] { false, true }, SelectableAfterMeasuringIn(REUGMeasurementSetup.RealEar_MicrophonePointedToward90Degrees_Insert_12_mm));
    }
}
