using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientEngine;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class RationalePerInstrumentProfileTests
{
    /// <summary>
    /// With one rationale per instrument, a client without a rationale of its own takes the first fitted instrument's
    /// first program's rationale when the profile is read.
    /// </summary>
    [Fact]
    public void AClientWithoutARationaleTakesTheFittedInstrumentsRationale()
    {
        using var provider = PrescriptionComposition.Compose(null, new Dictionary<string, string[]>
        {
            ["FSVM.FittingRationaleAssignment"] = new[] { "FSVM.FittingRationaleAssignment.RationalePerHI" },
        }, services => services.AddSingleton<IFittingEngineEventBroker>(new ClientJobTests.RecordingEventBroker()));
        var storage = provider.GetRequiredService<ISessionStorage>();
        Assert.True(storage.TryGetOrCreateSessionForWrite("per-hi", out var transaction));
        using (transaction)
        {
            transaction.Session.InstrumentSelection = FirstFitJobTests.LeftInstrument();
            transaction.Session.ClientData = new ClientData { ClinicalPatient = new ClinicalPatient { AgeInMonths = 540 } };
            transaction.Commit();
        }

        var profile = provider.GetRequiredService<IClinicalDataManager>().GetBasicPersonalProfile("per-hi");

        Assert.Equal("FVM.FittingRationale.NALNL2", profile.FittingRationale);
    }

    /// <summary>
    /// With one rationale per instrument, switching a fitted client to the child rationale (as the represcription for
    /// in-situ audiometry asks the clinical data engine) gives the first program's rationale way to the child default.
    /// </summary>
    [Fact]
    public void AFittedClientSwitchedToChildTakesTheChildDefaultRationale()
    {
        using var provider = PrescriptionComposition.Compose(null, new Dictionary<string, string[]>
        {
            ["FSVM.FittingRationaleAssignment"] = new[] { "FSVM.FittingRationaleAssignment.RationalePerHI" },
            ["FSVM.FittingRationaleAvailability"] = new[] { "FSVM.FittingRationaleAvailability.ByModelAndFS" },
            ["FVM.FittingRationale"] = new[] { "FVM.FittingRationale.NALNL2", "FVM.FittingRationale.DSLv5" },
        });
        var session = new SessionData
        {
            InstrumentSelection = FirstFitJobTests.LeftInstrument(),
            ClientData = new ClientData { ClinicalPatient = new ClinicalPatient { AgeInMonths = 40, FittingRationaleId = "FVM.FittingRationale.NALNL2" } },
            HcpPreferences = new HcpPreferenceData { ChildDefaultRationale = "FVM.FittingRationale.DSLv5" },
        };

        Assert.True(provider.GetRequiredService<IClinicalDataEngine>().UpdateRationaleFromAdultToChild(session));

        Assert.Equal("FVM.FittingRationale.DSLv5", session.InstrumentSelection.Left.Programs[ProgramId.P1].RationaleName);
        Assert.Equal("FVM.FittingRationale.DSLv5", session.ClientData.ClinicalPatient.FittingRationaleId);
    }
}
