/*
 * Checks that a 30-month-old client enters pediatric fitting mode in age group 1. This requires
 * the product model to mark the mode Available and the HCP preferences to allow it. A broker
 * subclass captures the age group index raised by PediatricFittingModeEntered.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.PediatricFittingModeEngine;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig;

namespace Phoenix.BusinessLogic.Tests;

public class PediatricJobTests
{
    private sealed class PediatricModeBroker : AbstractEventBroker
    {
        /// <summary>
        /// EnteredAgeGroup is nullable, so a missing event leaves it null and fails the assertion
        /// instead of passing as group 0.
        /// </summary>
        internal int? EnteredAgeGroup { get; private set; }

        public override void PediatricFittingModeEntered(string fittingSessionId, int pediatricClientAgeGroupIndex) => EnteredAgeGroup = pediatricClientAgeGroupIndex;
    }

    [Fact]
    public void AChildInOneOfTheHcpsPediatricAgeGroupsEntersPediatricFittingModeForThatGroup()
    {
        var broker = new PediatricModeBroker();
        using var provider = ExportComposition.Compose(
            services =>
            {
                services.AddProductModels(new Dictionary<string, object>(), new Dictionary<string, string[]>
                {
                    ["FSVM.PediatricFittingMode"] = new[] { "FSVM.PediatricFittingMode.Available" },
                });
                services.AddSingleton<IFittingEngineEventBroker>(broker);
            });
        // 30 months lies outside group 0 (0–24 months) and inside group 1 (25–60 months), so the
        // expected index is 1.
        var session = new SessionData
        {
            SessionId = "session-k",
            ClientData = new ClientData { ClinicalPatient = new ClinicalPatient { AgeInMonths = 30 } },
            HcpPreferences = new HcpPreferenceData
            {
                IsPediatricFittingModeAllowed = true,
                PediatricAgeGroup = new[]
                {
                    new PediatricAgeGroup { AgeGroupIndex = 0, LowerAgeBoundaryInMonths = 0, UpperAgeBoundaryInMonths = 24 },
                    new PediatricAgeGroup { AgeGroupIndex = 1, LowerAgeBoundaryInMonths = 25, UpperAgeBoundaryInMonths = 60 },
                },
            },
        };

        // TryToEnterPediatricFittingMode takes only the session; the client's age and the HCP's
        // groups both come from it.
        provider.GetRequiredService<IPediatricFittingModeEngine>().TryToEnterPediatricFittingMode(session);

        Assert.Equal(1, broker.EnteredAgeGroup);
    }
}
