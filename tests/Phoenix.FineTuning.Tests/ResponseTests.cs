using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

public class ResponseTests
{
    /// <summary>
    /// A component configuration document the program ships in its folder (103's ConfigurationData, the engine's
    /// calculators in the order its fallback begins with, the simulated instrument response first).
    /// </summary>
    private static XElement Shipped(string component) => XElement.Load(Path.Combine(AppContext.BaseDirectory, "ConfigurationData",
        $"PlatformConfiguration.ComponentConfiguration.{component}.Configuration.xml"));

    /// <summary>
    /// The fitting graph's audiogram curve of a fitted session (261 GetResponse -> 259's engine, which takes the first
    /// calculator in its order that handles the curve): the audiogram adapter computes it from the client's audiogram.
    /// </summary>
    [Fact]
    public void TheAudiogramCurveOfAFittedSessionIsTheClientsAudiogram()
    {
        var provider = Composition.DeviceBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>
        {
            [("ResponseEngine", "Configuration")] = Shipped("ResponseEngine"),
            [("ResponseManager", "Configuration")] = Shipped("ResponseManager"),
        }).Services;
        var storage = provider.GetRequiredService<ISessionStorage>();
        var manager = DryIoc.Resolver.Resolve<IResponseManager>((DryIoc.IResolver)provider, "Implementation");
        var audiogram = new ResponseDefinition
        {
            Side = StrictSide.Left, Program = ProgramSlot.Active, ResponseType = ResponseType.Audiogram, CurveType = CurveType.AcAudiogram, StimuliType = StimuliType.Audiometry,
        };

        double[] Curve(string id, params double[] levels)
        {
            var session = FineTuningAssistantTests.Fitted(id);
            Assert.True(storage.TryGetOrCreateSessionForWrite(id, out var create));
            using (create)
            {
                create.Session.SessionId = id;
                create.Session.FittingControlState = session.FittingControlState;
                create.Session.InstrumentSelection = session.InstrumentSelection;
                create.Session.HISystemConfiguration = session.HISystemConfiguration;
                create.Session.ClientData = new ClientData { ClinicalPatient = new ClinicalPatient
                {
                    AgeInMonths = 600,
                    MeasuredAudiograms = new Sideable<AudiogramSet> { Left = new AudiogramSet
                    {
                        ACAudiogram = new Audiogram { Frequencies = new double[] { 250, 500, 1000, 2000, 4000, 8000 }, Values = levels },
                    } },
                } };
                create.Commit();
            }

            return Assert.Single(manager.GetResponse(id, new[] { audiogram })).Curve.Select(point => point.Y).ToArray();
        }

        Assert.Equal(new double[] { 20, 25, 35, 50, 65, 70 }, Curve("mild", 20, 25, 35, 50, 65, 70));
        Assert.Equal(new double[] { 40, 45, 55, 70, 80, 85 }, Curve("severe", 40, 45, 55, 70, 80, 85));
    }
}
