using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.BusinessLogicOrchestrator;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Phoenix.Managers.Tests;

public class ReceiverSelectionTests
{
    [Fact]
    public async Task TheReceiverChosenAtDetectionIsTheSelectedInstrumentsFittingLevel()
    {
        string[] levels = ["HIPC.FittingLevel.Level85", "HIPC.FittingLevel.Level100"];
        var host = OrchestratorTests.Compose(model =>
            {
                // The removable speaker comes at two fitting levels, the earpieces at both; the mould also comes open.
                model.HardwarePlatformVariations[1].Element("Variants").Add(new XElement("Variant", new XAttribute("Id", levels[1])));
                model.AcousticalModel.Element("HookRelations").Element("HookRelation").AddFirst(new XElement("Dependency",
                    new XAttribute("AudiologicalStyleId", "HIPC.AudiologicalStyle.RIC"), new XAttribute("FittingLevelId", levels[1])));
                model.AcousticalModel.Element("VentRelations").Element("Earpiece").Add(new XElement("Vent", new XAttribute("Id", "HIPC.Vent.OpenVent")));
                // The instrument's HIID names its fitting level (the platform has two), undefined (0) as its speaker is removable.
                var hiid = new XElement(model.HiidInterface.Document);
                hiid.Descendants("HIIDEntry").Single(e => (string)e.Attribute("Name") == "EIMHardwarePlatformConfigurationKey").Element("Properties").Add(XElement.Parse(
                    """<Property Name="FittingLevel" Type="String" KeyRef="K5" Link="HIPC.FittingLevel"><Restrictions><Restriction Value="Undefined" /><Restriction Value="Level85" /><Restriction Value="Level100" /></Restrictions></Property>"""));
                model.HiidInterface = new Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.HiidInterfaceInfo { Version = model.HiidInterface.Version, Document = hiid };
                model.HiidMappings = new XElement(model.HiidMappings);
                model.HiidMappings.Descendants("Variables").First().Add(XElement.Parse(
                    """<Variable Register="hiid.FittingIdentity.fitting_level" LinkValue="FittingLevel"><Enumerations><Enumeration ID="Undefined" Value="0" /><Enumeration ID="Level85" Value="1" /><Enumeration ID="Level100" Value="2" /></Enumerations></Variable>"""));
                model.HiidMemoryMap = new XElement(model.HiidMemoryMap);
                model.HiidMemoryMap.Descendants("view").Single(v => (string)v.Attribute("name") == "FittingIdentity").Element("variables").Add(XElement.Parse(
                    """<variable name="fitting_level" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="12" extent="8" dimensions="" distances="" extents="" prototype="" />"""));
            });
        var instrument = await DetectConnectTests.DetectAsync(host);
        OrchestratorTests.AddClient(host, [20, 25, 35, 50, 65, 70]);

        // The fitter takes the instrument at the first receiver (the detected key names none, its speaker being removable) with the
        // other receiver chosen (179's detect/connect window).
        instrument.HipcConfiguration.SetProperty(new StringProperty { Name = "HIPC.FittingLevel", Value = levels[0] });
        var orchestrator = DryIoc.Resolver.Resolve<IBusinessLogicOrchestrator>((DryIoc.IResolver)host.Services, "Implementation");
        var selection = orchestrator.GetLegalizedInstrumentSelection(DetectConnectTests.SessionId,
            new Sideable<InstrumentKey> { Left = new InstrumentKey { InstrumentId = instrument.HipcConfiguration, InstrumentGeneration = "1.0" } },
            new Sideable<string> { Left = levels[1] });

        Assert.Equal(levels[1], selection.Left.InstrumentId.FittingLevel());
    }
}
