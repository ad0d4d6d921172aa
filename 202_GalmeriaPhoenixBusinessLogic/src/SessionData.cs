/*
 * Holds the full state of one fitting session as a data contract: client data, per-side instrument
 * selection and memory sessions, system configuration, software versions and temporary data.
 * Members marked DataMember are serialized in the sequence their Order values give, and SessionId
 * is the only required one. Members in the infrastructure region are left out of serialization but
 * still travel through CopyTo. Copy creates an empty instance and hands it to CopyTo. CopyTo
 * overwrites every property of the destination, either through the member's own Copy or by
 * rebuilding each side container side by side.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Contains the sessions inside.
    /// </summary>
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Low, Service = "Godzilla")]
    [DataContract]
    [SessionDataContract]
    public class SessionData
    {
        /// <summary>
        /// IsRequired makes deserialization fail when this element is absent, so every serialized
        /// session must carry an id.
        /// </summary>
        [DataMember(Order = 10, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Anonymized identifier for the fitting session")]
        public string SessionId { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2", Comment = "Issues were raised regarding this, to determine exact type of content and sensitivities. Investigation was carried out and none of it is sent with elements that make it personal data")]
        public ClientData ClientData { get; set; }

        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "20.2")]
        public Sideable<InstrumentSelectionData> InstrumentSelection { get; set; }

        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "20.2")]
        public Sideable<MemorySession>[] MemorySessions { get; set; }

        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom = "20.2")]
        public SystemProdRegs HISystemConfiguration { get; set; }

        [DataMember(Order = 60)]
        [DataDictionary(ValidFrom = "20.2")]
        public FittingControlState FittingControlState { get; set; }

        [DataMember(Order = 70)]
        [DataDictionary(ValidFrom = "20.2")]
        public OfficeSession OfficeSession { get; set; }

        [DataMember(Order = 80)]
        [DataDictionary(ValidFrom = "20.2")]
        public string CommunicationMediumDetectionData { get; set; }

        [DataMember(Order = 90)]
        [DataDictionary(ValidFrom = "20.2")]
        public HcpPreferenceData HcpPreferences { get; set; }

        [DataMember(Order = 100)]
        [DataDictionary(ValidFrom = "20.2")]
        public SoftwareVersion FittingSoftwareVersion { get; set; }

        [DataMember(Order = 110)]
        [DataDictionary(ValidFrom = "20.2", Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data", DataSensitivity = Sensitivity.Medium)]
        public GenericSystemData TemporaryData { get; set; }

        [DataMember(Order = 120)]
        [DataDictionary(ValidFrom = "20.2")]
        public Sideable<SoftwareVersion> PersistedFittingSoftwareVersion { get; set; }

        [DataMember(Order = 130)]
        [DataDictionary(ValidFrom = "20.2", Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data", DataSensitivity = Sensitivity.Medium)]
        public FastViewData FastView { get; set; }

        /// <summary>
        /// Order jumps from 130 to 160. Serialized element order follows these numbers, so a new
        /// member can be placed between them without reordering the existing ones.
        /// </summary>
        [DataMember(Order = 160)]
        [DataDictionary(ValidFrom = "20.2")]
        public Sideable<GainsBlockedData> GainsBlockedData { get; set; }

        #region Infrastructure properties

        /// <summary>
        /// Properties in this region carry IgnoreDataMember, so they never reach the serialized
        /// form; CopyTo is what preserves them across a copy.
        /// </summary>
        [IgnoreDataMember]
        [DataDictionaryValidateIgnore("Infrastructure property")]
        public Sideable<DictionaryProperty> EndUserSettings { get; set; }

        [IgnoreDataMember]
        [DataDictionaryValidateIgnore("Infrastructure property")]
        public Sideable<NonSharedEndUserSettings> NonSharedEndUserSettings { get; set; }

        [IgnoreDataMember]
        [DataDictionaryValidateIgnore("Infrastructure property")]
        public bool IsSaved { get; set; }

        [IgnoreDataMember]
        [DataDictionaryValidateIgnore("Infrastructure property")]
        public bool IsCompleted { get; set; }

        /// <summary>
        /// The medium connection this session was last connected through; set by the connect flow.
        /// </summary>
        [IgnoreDataMember]
        [DataDictionaryValidateIgnore("Infrastructure property")]
        public string MediumConnectionSessionId { get; set; }

        /// <summary>
        /// Whether the session is new or edits a fitting that exists (set once instruments are connected).
        /// </summary>
        [IgnoreDataMember]
        [DataDictionaryValidateIgnore("Infrastructure property")]
        public SessionMode SessionMode { get; set; }

        #endregion

        /// <summary>
        /// The new instance starts with default members and relies on CopyTo to fill all of them.
        /// </summary>
        public SessionData Copy()
        {
            var copy = new SessionData();

            CopyTo(copy);

            return copy;
        }

        public void CopyTo(SessionData destination)
        {
            // Strings and bools are assigned directly; strings are immutable, so sharing them does
            // not tie the two sessions together.
            destination.SessionId = SessionId;
            destination.IsSaved = IsSaved;
            destination.IsCompleted = IsCompleted;
            destination.MediumConnectionSessionId = MediumConnectionSessionId;
            destination.SessionMode = SessionMode;
            destination.CommunicationMediumDetectionData = CommunicationMediumDetectionData;

            // The null-conditional call leaves the destination member null when the source has
            // none, instead of throwing.
            destination.ClientData = ClientData?.Copy();

            destination.HISystemConfiguration = HISystemConfiguration?.Copy();

            destination.FittingControlState = FittingControlState?.Copy();

            destination.OfficeSession = OfficeSession?.Copy();

            destination.HcpPreferences = HcpPreferences?.Copy();

            destination.FittingSoftwareVersion = FittingSoftwareVersion?.Copy();

            destination.FastView = FastView?.Copy();

            destination.TemporaryData = TemporaryData?.Copy();

            // The destination is cleared first so that a null source member also clears it. CopyTo
            // may target an instance that already holds data, and without this step that instance
            // would keep its old value.
            destination.InstrumentSelection = null;
            if (InstrumentSelection != null)
            {
                destination.InstrumentSelection = new Sideable<InstrumentSelectionData>();
                // The container is rebuilt side by side from StrictSides, copying each side's
                // value, so the destination never shares the source's Sideable instance.
                foreach (var side in InstrumentSelection.StrictSides())
                {
                    destination.InstrumentSelection.Assign(side, InstrumentSelection.Value(side).Copy());
                }
            }

            // GainsBlockedData follows the same clear-then-rebuild pattern as InstrumentSelection.
            destination.GainsBlockedData = null;
            if (GainsBlockedData != null)
            {
                destination.GainsBlockedData = new Sideable<GainsBlockedData>();
                foreach (var side in GainsBlockedData.StrictSides())
                {
                    destination.GainsBlockedData.Assign(side, this.GainsBlockedData.Value(side).Copy());
                }
            }

            destination.EndUserSettings = null;
            if (EndUserSettings != null)
            {
                destination.EndUserSettings = new Sideable<DictionaryProperty>();
                foreach (var side in EndUserSettings.StrictSides())
                {
                    // The as cast yields null rather than an exception if Copy returns something
                    // other than a DictionaryProperty, and that null is then stored for the side.
                    var prop = EndUserSettings.Value(side).Copy() as DictionaryProperty;
                    destination.EndUserSettings.Assign(side, prop);
                }
            }

            destination.NonSharedEndUserSettings = null;
            if (NonSharedEndUserSettings != null)
            {
                // Left and Right are copied directly, each with its own null check, instead of
                // going through StrictSides, so an empty side stays null in the copy.
                destination.NonSharedEndUserSettings = new Sideable<NonSharedEndUserSettings>
                {
                    Left = NonSharedEndUserSettings.Left?.Copy(),
                    Right = NonSharedEndUserSettings.Right?.Copy()
                };
            }

            destination.MemorySessions = null;
            if (MemorySessions != null)
            {
                // The array keeps the source length so memory positions line up. Entries that are
                // null in the source stay null here, because new array slots default to null.
                destination.MemorySessions = new Sideable<MemorySession>[MemorySessions.Length];

                for (var memory = 0; memory < MemorySessions.Length; memory++)
                {
                    if (MemorySessions[memory] != null)
                    {
                        destination.MemorySessions[memory] = new Sideable<MemorySession>();
                        foreach (var side in MemorySessions[memory].StrictSides())
                        {
                            destination.MemorySessions[memory].Assign(
                                side, MemorySessions[memory].Value(side).Copy());
                        }
                    }
                }
            }

            // This applies the same side-by-side rebuild as the other Sideable members, here to
            // the software version persisted per side.
            destination.PersistedFittingSoftwareVersion = null;
            if (PersistedFittingSoftwareVersion != null)
            {
                destination.PersistedFittingSoftwareVersion = new Sideable<SoftwareVersion>();
                foreach (var side in PersistedFittingSoftwareVersion.StrictSides())
                {
                    destination.PersistedFittingSoftwareVersion.Assign(
                        side, PersistedFittingSoftwareVersion.Value(side).Copy());
                }
            }
        }
    }
}
