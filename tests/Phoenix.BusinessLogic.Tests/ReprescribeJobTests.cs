using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.ReprescribeEngine;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class ReprescribeJobTests
{
    private static readonly XElement ProdRegsMap = XElement.Parse(
        "<ProdRegs><Units>" +
        "<Unit Name='FeedbackLimit' ProdRegsScope='General'><Properties><Property Name='GainLimitFor0dBLoopgain' Type='VectorDouble'/>" +
        "<Property Name='LimitHasBeenMeasured' Type='Boolean'/></Properties></Unit>" +
        "</Units><ProgramTemplateGroups><ProgramTemplateGroup><ProgramTemplate Name='PTM.Template.General'/><Units/>" +
        "</ProgramTemplateGroup></ProgramTemplateGroups></ProdRegs>");

    [Fact]
    public void DataChangedInPrefittingRepresribesTheSession()
    {
        using var provider = PrescriptionComposition.Compose(ProdRegsMap, new Dictionary<string, string[]>
            {
                ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
                ["FSVM.PediatricSettings"] = new[] { "FSVM.PediatricSettings.NotAvailable" },
                ["FVM.TinnitusTreatment"] = new[] { "FVM.TinnitusTreatment.NotAvailable" },
                ["FVM.FrequencyLowering"] = new[] { "FVM.FrequencyLowering.NotAvailable" },
            },
            _ => { });
        var engine = provider.GetRequiredService<IPrescriptionEngine>();
        var client = FirstFitJobTests.Client();
        var instruments = FirstFitJobTests.LeftInstrument();
        var preferences = new HcpPreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" };
        var session = new SessionData
        {
            SessionId = "session-1",
            ClientData = new ClientData { ClinicalPatient = new ClinicalPatient { AgeInMonths = client.AgeInMonths, Gender = client.Gender, FittingRationaleId = client.FittingRationaleId, MeasuredAudiograms = client.MeasuredAudiograms } },
            InstrumentSelection = instruments,
            HcpPreferences = preferences,
            HISystemConfiguration = engine.PrescribeProdRegs(client, instruments, preferences),
            FittingControlState = new FittingControlState(),
        };

        // The fitting read from the instrument carries its global volume control settings.
        var left = session.HISystemConfiguration.HIProdRegs.Left;
        left.GeneralUnits = (left.GeneralUnits ?? Array.Empty<ProdRegsUnit>()).Append(new ProdRegsUnit
        {
            Name = "VolumeControlGlobal",
            StringValue = new[] { new StringProdRegs { Name = "ReserveGain", Value = "Dynamic" }, new StringProdRegs { Name = "Type", Value = "Standard" } },
        }).ToArray();

        var result = provider.GetRequiredService<IReprescribeEngine>().Represcribe(session, ReprescriptionCause.DataChangedInPrefittingRiskingGainAdjustment,
            new[] { StrictSide.Left }, new[] { ProgramSlot.Program1 }, new ReprescriptionOptions());

        Assert.Equal(ReprescriptionCause.DataChangedInPrefittingRiskingGainAdjustment, result.CompletedResult.Cause);
        Assert.NotNull(result.ReprescribedSession);
        Assert.NotNull(result.CompletedResult.ReprescribedPrograms.Left);
        Assert.Contains(result.ReprescribedSession.HISystemConfiguration.HIProdRegs.Left.GeneralUnits, unit => unit.Name == "FeedbackLimit");
    }
}
