using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Reads the smart speaker modules of the instruments the fitting session holds: an instrument with a module is detected
/// only with its speaker attached, so a detection that finds nothing names the missing speaker.
/// </summary>
[Export(typeof(ISmartSpeakerModuleInfoProvider), IsSingleton = true)]
public class SmartSpeakerModuleInfoProvider : ISmartSpeakerModuleInfoProvider
{
    private const string SmartSpeakerMissingKey = "String.ConnectDetect.Wireless.SmartSpeaker.Missing";

    private readonly Lazy<IProvideFittingSession> provideFittingSession;
    private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;

    [ImportingConstructor]
    public SmartSpeakerModuleInfoProvider(Lazy<IProvideFittingSession> provideFittingSession, Lazy<IInstrumentSelectionManager> instrumentSelectionManager)
    {
        this.provideFittingSession = provideFittingSession;
        this.instrumentSelectionManager = instrumentSelectionManager;
    }

    public IEnumerable<Message> GetSmartSpeakerMessages()
    {
        var instruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(provideFittingSession.Value.SessionId);
        return instruments.AsEnumerable().Any(InstrumentFeatures.HasSmartSpeakerModule)
            ? new[] { new Message { LabelKey = SmartSpeakerMissingKey, Level = 2 } }
            : Enumerable.Empty<Message>();
    }
}
