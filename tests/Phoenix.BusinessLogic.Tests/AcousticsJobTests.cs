/*
 * Checks that, with the MiniRITE product model composed, the acoustics manager offers vent and
 * earpiece options of that model that differ from the ones in the instrument key. It also checks
 * that the CROS engine accepts the same key once the FVM.CrosReception.Available variant is
 * supplied. Key builds the instrument description that both services read.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using AcousticType = Galmeria.Phoenix.BusinessLogic.AcousticsManager.AcousticType;
using Galmeria.Phoenix.BusinessLogic.CROSEngine;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class AcousticsJobTests
{
    /// <summary>
    /// Returns a new configuration on every call, so the acoustics manager and the CROS engine each
    /// get their own instance.
    /// </summary>
    private static HipcConfiguration Key() => new()
    {
        Properties = new PropertyBase[]
        {
            new StringProperty { Name = "HIPC.InternalInstrumentModel", Value = ProductModels.InternalInstrumentModel },
            new StringProperty { Name = "HIPC.Style", Value = "HIPC.Style.MiniRITE" },
            new StringProperty { Name = "HIPC.FittingLevel", Value = "HIPC.FittingLevel.Level85" },
            new StringProperty { Name = "HIPC.Earpiece", Value = "HIPC.Earpiece.Mould" },
            new StringProperty { Name = "HIPC.Vent", Value = "HIPC.Vent.1mm" },
            new StringProperty { Name = "HIPC.RemovableSpeaker", Value = "HIPC.RemovableSpeaker.Yes" },
            new VersionProperty { Name = "ReleasePackageVersion", Value = ProductModels.ReleasePackageVersion },
        },
    };

    [Fact]
    public void TheSelectedInstrumentOffersTheAcousticsOfItsModelAndCrosWhereItsVariantAllowsIt()
    {
        // The recording broker from ClientJobTests fills the IFittingEngineEventBroker
        // registration that the composed services resolve.
        using var provider = PrescriptionComposition.Compose(new System.Xml.Linq.XElement("ProdRegs"), new Dictionary<string, string[]>
            {
                ["FVM.CrosReception"] = new[] { "FVM.CrosReception.Available" },
            }, null, ProductModels.MiniRite,
            services => services.AddSingleton<Galmeria.Phoenix.BusinessLogic.EventBroker.IFittingEngineEventBroker>(new ClientJobTests.RecordingEventBroker()));

        var possible = provider.GetRequiredService<AcousticsManager>().GetPossibleAcoustics(Key());

        // The key holds a 1mm vent and a mould, yet a 2mm vent and an open dome are expected, so
        // the options come from the model rather than from the key.
        Assert.Contains(possible, option => option.AcousticType == AcousticType.Vent && option.Value == "HIPC.Vent.2mm");
        Assert.Contains(possible, option => option.AcousticType == AcousticType.Earpiece && option.Value == "HIPC.Earpiece.OpenDome");
        Assert.True(provider.GetRequiredService<ICROSEngine>().InstrumentSupportsCROS(Key()));
    }
}
