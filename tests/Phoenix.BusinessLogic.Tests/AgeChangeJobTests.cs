using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientEngine;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class AgeChangeJobTests
{
    /// <summary>
    /// A child client whose RECD is predicted grows older (as the session's client helper finds on opening the session):
    /// the RECD predicted for the old and the new age differ, so every user program of the fitted side is represcribed.
    /// </summary>
    [Fact]
    public void AnAgeChangeOfAClientWithAPredictedRecdRepresribesTheUserPrograms()
    {
        using var provider = PrescriptionComposition.Compose(PrescriptionComposition.Constants(), null, new Dictionary<string, string[]>(), null, null, _ => { });
        var session = new SessionData
        {
            SessionId = "age",
            InstrumentSelection = FirstFitJobTests.LeftInstrument(),
            ClientData = new ClientData
            {
                ClinicalPatient = new ClinicalPatient
                {
                    AgeInMonths = 40, Gender = GenderId.Female, FittingRationaleId = "FVM.FittingRationale.NALNL2",
                    RealEarData = new Sideable<RealEarData> { Left = new RealEarData { DataOriginRECD = RealEarDataOrigin.Predicted } },
                },
            },
        };

        var cases = provider.GetRequiredService<IClinicalDataEngine>().GetReprescriptionCasesForAgeAndGenderChange(session, 6, GenderId.Female);

        var growingUp = Assert.Single(cases, c => c.Cause == ReprescriptionCause.GrowingUpChildToAdult);
        Assert.Equal(ProgramSlots.AllUserPrograms, growingUp.Programs.Left);
    }
}
