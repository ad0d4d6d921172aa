using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;
using Galmeria.Phoenix.UsageLogging;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging.Events
{
    /// <summary>
    /// Carries nothing beyond the session id given to the base class. Its ValidFrom is set once on
    /// the class attribute rather than on each member.
    /// </summary>
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Description = "Upload usage counter data to Godzilla", Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.None, ValidFrom = "20.2")]
    public sealed class ProceedWithNewSelectionCommandInvokedEvent : UsageLoggingSessionEventBase
    {
        public ProceedWithNewSelectionCommandInvokedEvent(string sessionId) : base(sessionId)
        {
        }

        [DataDictionary(Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }

    /// <summary>
    /// Here ValidFrom is set on each member instead of on the class attribute.
    /// </summary>
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.None)]
    public sealed class FittingBandsSelectionEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// The bands value is stored as given; no range is checked.
        /// </summary>
        public FittingBandsSelectionEvent(string sessionId, int bandsSelection) : base(sessionId)
        {
            BandsSelection = bandsSelection;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public int BandsSelection { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }

    /// <summary>
    /// Holds a reference to the report data object as passed in; the value is not checked for null.
    /// </summary>
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.None)]
    public sealed class PrintDialogSinglePreviewOpenedEvent : UsageLoggingSessionEventBase
    {
        public PrintDialogSinglePreviewOpenedEvent(string sessionId, UsageLoggerReportData reportData) : base(sessionId)
        {
            ReportData = reportData;
        }

        [DataDictionary(ValidFrom = "20.2")]
        public UsageLoggerReportData ReportData { get; }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }

    /// <summary>
    /// Groups one instrument's configuration and nests the Acoustics and Audiograms objects below.
    /// No event in this file takes it as a parameter.
    /// </summary>
    [DataDictionary(Service = "Godzilla", Type = "Data", DataSensitivity = Sensitivity.None)]
    public sealed class InstrumentSettings
    {
        [DataDictionary(ValidFrom = "20.2", Comment = "Name of HI HW family")]
        public string Family { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string Style { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public bool AutoPhone { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string AutophoneBaseProgram { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public bool VolumeControl { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public bool Jingle { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public bool UsingInSituAudiogram { get; }
        /// <summary>
        /// This member carries a later ValidFrom than its sibling properties, so consumers of the
        /// data dictionary see it appear only from that value on.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2", Comment = "Added to fix spelling error")]
        public Acoustics Acoustics { get; }

        [DataDictionary(ValidFrom = "20.2")]
        public Audiograms Audiograms { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public bool Connected { get; }
        /// <summary>
        /// This member has the latest ValidFrom in the class and is the last constructor argument.
        /// </summary>
        [DataDictionary(ValidFrom = "24.1", Purpose = "Identifies if HI is demo or commercial", Description = "True if HI is a demo flex instrument, False otherwise.")]
        public bool IsDemoFlex { get; }

        /// <summary>
        /// The parameter order differs from the declaration order: acoustics, audiograms and
        /// connected come first, then family through isDemoFlex. Several bool and string parameters
        /// are adjacent, so swapping arguments by position compiles without error.
        /// </summary>
        public InstrumentSettings(Acoustics acoustics, Audiograms audiograms, bool connected, string family, string style, bool autoPhone, string autophoneBaseProgram, bool volumeControl, bool jingle, bool usingInSituAudiogram, bool isDemoFlex)
        {
            Acoustics = acoustics;
            Audiograms = audiograms;
            Connected = connected;
            Family = family;
            Style = style;
            AutoPhone = autoPhone;
            AutophoneBaseProgram = autophoneBaseProgram;
            VolumeControl = volumeControl;
            Jingle = jingle;
            UsingInSituAudiogram = usingInSituAudiogram;
            IsDemoFlex = isDemoFlex;
        }
    }

    /// <summary>
    /// Each audiogram field is kept as a string, and the constructor takes the values in the same
    /// order as the properties are declared.
    /// </summary>
    [DataDictionary(Service = "Godzilla", Type = "Data", DataSensitivity = Sensitivity.None)]
    public sealed class Audiograms
    {
        [DataDictionary(ValidFrom = "20.2")]
        public string Ac { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string Bc { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string Ucl { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string InSitu { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string AudiogramSeverity { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string AudiogramShape { get; }

        /// <summary>
        /// Null or empty strings are accepted; nothing is validated.
        /// </summary>
        public Audiograms(string ac, string bc, string ucl, string inSitu, string audiogramSeverity, string audiogramShape)
        {
            Ac = ac;
            Bc = bc;
            Ucl = ucl;
            InSitu = inSitu;
            AudiogramSeverity = audiogramSeverity;
            AudiogramShape = audiogramShape;
        }
    }

    /// <summary>
    /// The five acoustic part descriptions are plain strings, stored in constructor order:
    /// earpiece, vent, hook, tubing, receiver.
    /// </summary>
    [DataDictionary(Service = "Godzilla", Type = "Data", DataSensitivity = Sensitivity.None)]
    public sealed class Acoustics
    {
        [DataDictionary(ValidFrom = "20.2")]
        public string Earpiece { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string Vent { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string Hook { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string Tubing { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string Receiver { get; }

        public Acoustics(string earpiece, string vent, string hook, string tubing, string receiver)
        {
            Earpiece = earpiece;
            Vent = vent;
            Hook = hook;
            Tubing = tubing;
            Receiver = receiver;
        }
    }

    /// <summary>
    /// Holds client- and session-wide values. ClientId is a string, so callers decide its format.
    /// </summary>
    [DataDictionary(Service = "Godzilla", Type = "Data", DataSensitivity = Sensitivity.None)]
    public sealed class OverallData
    {
        [DataDictionary(ValidFrom = "20.2")]
        public string ProgrammingDevice { get; }
        [DataDictionary(ValidFrom = "20.2", Comment = "Non personal representation of the database entry corresponding to the client")]
        public string ClientId { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string Gender { get; }
        /// <summary>
        /// BirthDate is nullable, so a missing date can be recorded as null.
        /// </summary>
        [DataDictionary(ValidFrom = "20.2")]
        public DateTime? BirthDate { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public bool RemoteControlPaired { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public bool AudioClipPaired { get; }

        /// <summary>
        /// The arguments are stored exactly as passed, with no normalization of gender or birth
        /// date.
        /// </summary>
        public OverallData(string programmingDevice, string clientId, string gender, DateTime? birthDate, bool remoteControlPaired, bool audioClipPaired)
        {

            ProgrammingDevice = programmingDevice;
            ClientId = clientId;
            Gender = gender;
            BirthDate = birthDate;
            RemoteControlPaired = remoteControlPaired;
            AudioClipPaired = audioClipPaired;
        }
    }

    /// <summary>
    /// Describes one program slot. Slot is a string here rather than a typed slot value, so callers
    /// choose its text form.
    /// </summary>
    [DataDictionary(Service = "Godzilla", Type = "Data", DataSensitivity = Sensitivity.None)]
    public sealed class Program
    {
        [DataDictionary(ValidFrom = "20.2")]
        public string Slot { get; }
        [DataDictionary(ValidFrom = "20.2", Comment = "Name of Data contents")]
        public string Name { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public bool NoiseReduction { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string Directionality { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public string OpenSoundTrasitionState { get; }

        /// <summary>
        /// The constructor arguments follow the declaration order, so each argument matches the
        /// property of the same position.
        /// </summary>
        public Program(string slot, string name, bool noiseReduction, string directionality, string openSoundTrasitionState)
        {
            Slot = slot;
            Name = name;
            NoiseReduction = noiseReduction;
            Directionality = directionality;
            OpenSoundTrasitionState = openSoundTrasitionState;
        }
    }

    /// <summary>
    /// Both members carry a later ValidFrom than the 20.2 events in this file.
    /// </summary>
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.None)]
    public sealed class BcInclusionChangedEvent : UsageLoggingSessionEventBase
    {
        [DataDictionary(ValidFrom = "21.2")]
        public bool BcInclusionValue { get; }
        /// <summary>
        /// Source is free text taken from the caller, so the values that appear depend entirely on
        /// the callers.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2", Comment = "this is the origin of the sender, either sent from audiogramtool or represcriptiondialog.")]
        public string Source { get; }

        public BcInclusionChangedEvent(string sessionId, bool bcInclusionValue, string source) : base(sessionId)
        {
            BcInclusionValue = bcInclusionValue;
            Source = source;
        }

        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }

    /// <summary>
    /// Unlike FittingBandsSelectionEvent, this event also records the Entered flag alongside the
    /// bands value.
    /// </summary>
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.None)]
    public sealed class FittingBandsSelectionToolEvent : UsageLoggingSessionEventBase
    {
        [DataDictionary(ValidFrom = "20.2")]
        public bool Entered { get; }
        [DataDictionary(ValidFrom = "20.2")]
        public int BandsSelection { get; }

        public FittingBandsSelectionToolEvent(string sessionId, bool entered, int bandsSelection) : base(sessionId)
        {
            Entered = entered;
            BandsSelection = bandsSelection;
        }

        [DataDictionary(ValidFrom = "20.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }

    /// <summary>
    /// Not sealed and not tied to a session, this event reports database-wide counts. ValidFrom is
    /// given both on the class and on each member.
    /// </summary>
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Purpose = "Usage logging event containing chosen statistics about clients database.", Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.None, ValidFrom = "24.2")]
    public class ClientDatabaseSummaryEvent : UsageLoggingEventBase
    {
        /// <summary>
        /// Kind of database from which data was extracted.
        /// </summary>
        [DataDictionary(Description = "Kind of the database from which data was extracted..", Purpose = "Allows easily differentiating kind of database holding clients, e.g. Standalone, Noah, etc..", ValidFrom = "24.2")]
        public DatabaseKind DatabaseKind
        {
            get;
        }

        /// <summary>
        /// Number of client documents in MSM database of Fitting Software.
        /// </summary>
        [DataDictionary(Description = "Number of clients in the database at Fitting Software start.", Purpose = "Allows estimating the size of the clients database.", ValidFrom = "24.2")]
        public int NumClients
        {
            get;
        }

        [DataDictionary(ValidFrom = "24.2")]
        public override Version EventVersion => new Version(1, 0, 0, 0);

        /// <summary>
        /// numClients is stored as given; zero or negative values are not rejected.
        /// </summary>
        public ClientDatabaseSummaryEvent(DatabaseKind databaseKind, int numClients)
        {
            DatabaseKind = databaseKind;
            NumClients = numClients;
        }
    }

    /// <summary>
    /// Records which represcribe option was selected as an enum value, so the logged value depends
    /// on that enum's members.
    /// </summary>
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.None)]
    public sealed class ReprescribeSettingsOptionSelectedEvent : UsageLoggingSessionEventBase
    {
        [DataDictionary(ValidFrom = "21.2")]
        public ReprescribeSettingsSelectedOption SelectedOption { get; }

        public ReprescribeSettingsOptionSelectedEvent(string sessionId, ReprescribeSettingsSelectedOption selectedOption) : base(sessionId)
        {
            SelectedOption = selectedOption;
        }

        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }

    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = "Event", Service = "Godzilla", DataSensitivity = Sensitivity.None)]
    public sealed class InSituAudiometryToneStatisticsEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// A jagged array: each inner array can have its own length. The constructor stores the
        /// caller's array reference without copying it, so later changes to that array show through
        /// this event.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public InSituAudiometryToneStatisticsEntry[][] Data { get; private set; }

        /// <summary>
        /// Both setters are private, and only the constructor assigns them.
        /// </summary>
        [DataDictionary(ValidFrom = "21.2")]
        public bool IsRemoteVisit { get; private set; }

        public InSituAudiometryToneStatisticsEvent(string sessionId, InSituAudiometryToneStatisticsEntry[][] data, bool isRemoteVisit) : base(sessionId)
        {
            Data = data;
            IsRemoteVisit = isRemoteVisit;
        }

        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
