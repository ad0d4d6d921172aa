/*
 * Selects an instrument for a new session through InstrumentSelectionManager and checks the
 * results. A broker subclass captures the sides raised by SelectionChanged. After selection, the
 * test checks that only the left side was reported, that the stored key carries the expected
 * product model, and that left prodregs were written into the session. SelectableKey is internal
 * so that other tests can reuse the extended first-fit key.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class InstrumentSelectionJobTests
{
    /// <summary>
    /// Overrides only SelectionChanged and keeps the sides array of the latest call. SelectedSides
    /// stays null if the event is never raised, which would fail the assertion.
    /// </summary>
    private sealed class SelectionBroker : AbstractEventBroker
    {
        internal StrictSide[] SelectedSides { get; private set; }

        public override void SelectionChanged(string fittingSessionId, StrictSide[] sides, string requestId) => SelectedSides = sides;
    }

    /// <summary>The first fit's instrument with the style properties the platform needs to select it.</summary>
    internal static HipcConfiguration SelectableKey()
    {
        var key = FirstFitJobTests.LeftInstrument().Left.InstrumentKey;
        // Concat keeps the first-fit properties in their order and appends the five style
        // properties. The result replaces the key's Properties array.
        key.Properties = key.Properties.Concat(new PropertyBase[]
        {
            new StringProperty { Name = "HIPC.GenericModel", Value = "HIPC.GenericModel.GM7" },
            new StringProperty { Name = "HIPC.Style", Value = "HIPC.Style.MiniRITE" },
            new StringProperty { Name = "HIPC.AudiologicalStyle", Value = "HIPC.AudiologicalStyle.RITE" },
            new StringProperty { Name = "HIPC.StyleCategory", Value = "HIPC.StyleCategory.Standard" },
            new StringProperty { Name = "HIPC.RemovableSpeaker", Value = "HIPC.RemovableSpeaker.Yes" },
        }).ToArray();
        return key;
    }

    [Fact]
    public void AnInstrumentSelectedForANewSessionIsStoredWithItsPrescribedFitting()
    {
        var broker = new SelectionBroker();
        // Builds the container with the MiniRite product model. The recording broker is registered
        // as the singleton event broker, so the manager raises its events on this instance.
        using var provider = PrescriptionComposition.Compose(new System.Xml.Linq.XElement("ProdRegs"), new Dictionary<string, string[]>
            {
                ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
                ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
            }, null, ProductModels.MiniRite,
            services => services.AddSingleton<IFittingEngineEventBroker>(broker));
        var client = FirstFitJobTests.Client();
        // The session starts with no InstrumentSelection or HISystemConfiguration. The assertions
        // at the end expect SelectInstruments to fill both in.
        var session = new SessionData
        {
            SessionId = "session-s",
            ClientData = new ClientData { ClinicalPatient = new ClinicalPatient { AgeInMonths = client.AgeInMonths, Gender = client.Gender, FittingRationaleId = client.FittingRationaleId, MeasuredAudiograms = client.MeasuredAudiograms } },
            HcpPreferences = new HcpPreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" },
            FittingControlState = new FittingControlState(),
        };
        var key = SelectableKey();

        // Selects only the left side, with instrument generation "1.0", a null third argument and
        // request id "request-1".
        provider.GetRequiredService<InstrumentSelectionManager>().SelectInstruments(session,
            new Sideable<InstrumentKey> { Left = new InstrumentKey { InstrumentId = key, InstrumentGeneration = "1.0" } }, null, "request-1");

        Assert.Equal(new[] { StrictSide.Left }, broker.SelectedSides);
        Assert.Equal(ProductModels.InternalInstrumentModel, session.InstrumentSelection.Left.InstrumentKey.ProductModel());
        Assert.NotNull(session.HISystemConfiguration.HIProdRegs.Left);
    }
}
