using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Phoenix.Serialize;
using Syrora.AudiologyService;

namespace Phoenix.FineTuning.Tests;

public class RemoteAssistanceInSituTests
{
    /// <summary>
    /// A remote-assistance disconnect without flushing restores the session to the device data both instruments were last
    /// flushed with (179's DetectConnectCommandWrapper, 255, 227); where the two differ in the in-situ audiogram's use, the
    /// restored session does not use it and the application is told (179's UseInSituClearedModule, WPF, shows the mismatch).
    /// </summary>
    [Fact]
    public void RestoringTheSnapshotOfTwoInstrumentsThatDifferInTheInSituAudiogramsUseTellsTheUserItIsCleared()
    {
        var broker = new RecordingEventBroker();
        var host = Composition.DeviceBusinessLogic(broker, new Dictionary<(string, string), System.Xml.Linq.XElement>(),
            FineTuningAssistantTests.Variants());
        var session = FineTuningAssistantTests.Fitted("fitting-ra-in-situ");
        session.InstrumentSelection.Right = session.InstrumentSelection.Left.Copy();
        session.HISystemConfiguration.HIProdRegs.Right = session.HISystemConfiguration.HIProdRegs.Left.Copy();
        session.ClientData = new ClientData { ClinicalPatient = new ClinicalPatient() };
        // The device data each instrument was flushed with: both hold an in-situ audiogram, the left one uses it, the right one not.
        foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
        {
            var audiogram = new Audiogram { Frequencies = [1000], Values = [45] };
            session.ClientData.ClinicalPatient.InSituAudiometry = new InSituAudiometryData
            {
                Audiogram = new Sideable<Audiogram> { Left = audiogram, Right = audiogram }, UseInSituAudiogram = side == StrictSide.Left,
            };
            var data = new Galmeria.Phoenix.HalDataTypes.DeviceData
            {
                FittingId = Guid.NewGuid(),
                HipcConfiguration = session.InstrumentSelection.Left.InstrumentKey,
                HiidSelection = new Galmeria.Phoenix.HalDataTypes.HiidData { Properties = new Dictionary<string, PropertyBase>
                {
                    ["HIID.ApplicationStagingInfo.FittingPassword"] = new StringProperty { Value = "0000" },
                    ["HIID.ApplicationStagingInfo.FittingPasswordExpiryDate"] = new DateTimeProperty { Value = new DateTime(2027, 1, 1) },
                    ["HIID.Wireless.gap_device_name"] = new StringProperty { Value = "Instrument" },
                } },
                ProdRegs = new Galmeria.Phoenix.HalDataTypes.ProdRegs { Units = [], Programs = [] },
                BusinessData = Galmeria.Phoenix.BusinessLogic.TransformationEngine.BusinessLogicDataConverter.Serialize(session.InstrumentSelection.Left,
                    session.ClientData.ClinicalPatient.ToClinicalPatientData(), new SoftwareVersion { MajorVersion = 1 }, side),
            };
            session.TemporaryData.SetGeneralValue(new RemoteAssistanceDeviceDataSnapshot(data.ToXmlString()), side, "RemoteAssistanceDeviceDataSnapshot");
        }

        ProgramValueTests.Store(host.Get<ISessionStorage>(), session, stored => stored.ClientData = session.ClientData);
        Assert.True(host.Get<IMediumConnectionStorage>().TryGetOrCreateMediumConnectionForWrite("session", out var medium));
        using (medium)
        {
            medium.Session.MediumConnectionId = "session";
            medium.Session.FittingSessionId = session.SessionId;
            medium.Commit();
        }

        host.Get<IFittingManagerFacade>().RestoreRemoteAssistanceUploadSnapshot(session.SessionId);

        Assert.Equal(new[] { session.SessionId }, broker.InSituUseCleared);
        Assert.False(host.Get<ISessionStorage>().GetSessionForRead(session.SessionId).ClientData.ClinicalPatient.InSituAudiometry.UseInSituAudiogram);
    }

    /// <summary>
    /// With two fitting sessions in remote assistance (255 stores each cloud session with its fitting session and the brands
    /// the cloud negotiated), the brands the detection of a fitting session's remote medium checks (211) are its own.
    /// </summary>
    [Fact]
    public void TheRemoteAssistanceSessionOfAFittingSessionIsFoundAmongOthers()
    {
        var storage = Composition.DeviceBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), System.Xml.Linq.XElement>()).Get<IRemoteAssistanceStorage>();
        foreach (var (fitting, brand) in new[] { ("fitting-1", "1"), ("fitting-2", "2") })
        {
            Assert.True(storage.TryGetOrCreateRemoteAssistanceSessionForWrite("ra-" + fitting, fitting, out var transaction));
            using (transaction)
            {
                transaction.Session.HearingInstrumentBrands = [brand];
                transaction.Commit();
            }
        }

        Assert.Equal(new[] { "2" }, storage.FindAnyRemoteAssistanceSessionForRead("fitting-2").HearingInstrumentBrands);
    }
}
