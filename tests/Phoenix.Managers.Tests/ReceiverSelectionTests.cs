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
                var fittingLevel = hiid.Descendants("Property").Single(p => (string)p.Attribute("Name") == "FittingLevel");
                fittingLevel.SetAttributeValue("Link", "HIPC.FittingLevel");
                fittingLevel.Element("Restrictions").Add(XElement.Parse("""<Restriction Value="Level85" />"""), XElement.Parse("""<Restriction Value="Level100" />"""));
                model.HiidInterface = new Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes.HiidInterfaceInfo { Version = model.HiidInterface.Version, Document = hiid };
                model.HiidMappings = new XElement(model.HiidMappings);
                model.HiidMappings.Descendants("Variable").Single(v => (string)v.Attribute("LinkValue") == "FittingLevel").Element("Enumerations").Add(
                    XElement.Parse("""<Enumeration ID="Level85" Value="1" />"""), XElement.Parse("""<Enumeration ID="Level100" Value="2" />"""));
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
