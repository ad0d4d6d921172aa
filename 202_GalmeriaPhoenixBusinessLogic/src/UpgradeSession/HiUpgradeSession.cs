using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

namespace Galmeria.Phoenix.BusinessLogic.UpgradeSession
{
    /// <summary>
    /// Session state for upgrading a pair of instruments; members carry explicit Order values so
    /// the serialized layout stays stable when members move in the file.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    public class HiUpgradeSession
    {
        /// <summary>
        /// Initialized here so Copy can assign per side without creating a new container first.
        /// </summary>
        [DataMember(Order = 50)]
        public Sideable<InstrumentData> Instruments { get; set; } = new Sideable<InstrumentData>();

        [DataMember(Order = 60)]
        public Sideable<PhoenixCompleteInstrument> InstrumentsAfterUpgrade { get; set; } = new Sideable<PhoenixCompleteInstrument>();

        [DataMember(Order = 100)]
        public Sideable<CoreDumpReadingStatus> CoreDumpReadingStatuses { get; set; } = new Sideable<CoreDumpReadingStatus>();

        /// <remarks>
        /// parameterless constructor needed for serialization
        /// </remarks>
        public HiUpgradeSession()
        {
        }

        /// <summary>
        /// Serials and PreviousPricePoints are stored as given; the caller's Sideable instances are
        /// shared, not copied.
        /// </summary>
        public HiUpgradeSession(string hiUpgradeSession, string detectId, string mediumSessionId, UpgradeCommunicationMedium medium, Sideable<string> serials, Sideable<string> previousPricePoints, bool isForcedUpgrade)
        {
            this.HiUpgradeSessionId = hiUpgradeSession;
            this.DetectId = detectId;
            this.MediumSessionId = mediumSessionId;
            this.Medium = medium;
            this.Serials = serials;
            this.PreviousPricePoints = previousPricePoints;
            this.IsForcedUpgrade = isForcedUpgrade;
        }

        /// <summary>
        /// Also known as hiUpgradeSession
        /// </summary>
        [DataMember(Order = 10)]
        public string HiUpgradeSessionId { get; set; }

        [DataMember(Order = 20)]
        public string DetectId { get; set; }

        [DataMember(Order = 30)]
        public UpgradeCommunicationMedium Medium { get; set; }

        [DataMember(Order = 40)]
        public string MediumSessionId { get; set; }

        [DataMember(Order = 70)]
        public bool HasHalDetectionCompleted { get; set; }

        [DataMember(Order = 80)]
        public bool HasHalDetectionFailed { get; set; }

        [DataMember(Order = 90)]
        public bool HasRestoreBondingListStarted { get; set; }

        [DataMember(Order = 120)]
        public bool CoreDumpReadingEnabledInPreferences { get; set; }

        [DataMember(Order = 130)]
        public Sideable<string> Serials { get; set; }

        [DataMember(Order = 140)]
        public bool IsForcedUpgrade { get; set; }
        
        [DataMember(Order = 150)]
        public string OriginalMediumConnectionString { get; set; }
        
        [DataMember(Order = 160)] 
        public Sideable<InstrumentConnectionState> OriginalConnectionState { get; set; }
        [DataMember(Order = 170)]
        public UpdateMode PreferredUpdateMode { get; set; }
        
        /// <summary>
        /// These are the update packages that are both non development AND development.
        /// </summary>
        [DataMember(Order = 180)]
        public Sideable<UpdatePackageData> UpdatePackages { get; set; }
        
        /// <summary>
        /// These are the update packages that are represented in the <see cref="Instruments"/>
        /// and are build with the <see cref="Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade.HiUpgradePackageBuilder.HiUpgradePackageBuilder"/> object on a per IIM basis
        /// </summary>
        [DataMember(Order = 185)]
        public Sideable<UpdatePackageDataDict> UpdatePackagesForIIM { get; set; }
        
        [DataMember(Order = 190)]
        public bool ShouldHandleConnectionLostStatus { get; set; }

        [DataMember(Order = 200)]
        public bool AllowDevelopmentPackages { get; set; }

        /// <summary>
        /// Defines whether a detected instrument has been included or not in the upgrade. This should be used to support
        /// sync-upgrades where one of the hearing instruments are not ready, but the other one is - removed from upgrade.
        /// In such a case this property is to keep track of if the user wishes them to be synced or not.
        /// </summary>
        [DataMember(Order = 210)]
        public UpgradeScope Scope { get; set; }

        /// <summary>
        /// The pricepoint are string values read at start of HAL upgrade.
        /// They are compared with values read after the upgrade is completed.
        /// If the values are different then the PricePointChanged event is thrown!
        /// </summary>
        [DataMember(Order = 220)]
        public Sideable<string> PreviousPricePoints { get; set; }

        /// <summary>
        /// Used by IIM to spefically exclude one instrument from the upgrade
        /// Left null by all other SAP types
        /// Sync will be broken of one instrument is excluded from the upgrade and should be handled by the App using the state machine
        /// </summary>
        /// <remarks>This property as <see cref="ExcludeFromUpgradeStateMachine"/> is to hack
        /// the known incompleteness of <see cref="Scope"/> to define a behavior of
        /// not upgrading sides. The definition of <see cref="UpgradeScope.Both"/> is
        /// that both hearing instruments is upgraded, otherwise only one of them is upgraded.
        ///
        /// This is not adequate for IIM, since not all instruments on bench support upgrades at once.
        /// The new <see cref="ExcludeFromUpgradeStateMachine"/> has been introduced
        /// to be able to set individual sides to be excluded from upgrades.</remarks>
        [DataMember(Order = 230)]
        public Sideable<bool> SideExcludedFromUpgrade { get; set; }

        public HiUpgradeSession Copy()
        {
            // The constructor reuses the same Serials and PreviousPricePoints instances, so the
            // copy shares those two containers with this session.
            var session = new HiUpgradeSession(this.HiUpgradeSessionId, this.DetectId, this.MediumSessionId, this.Medium, this.Serials, this.PreviousPricePoints, this.IsForcedUpgrade)
            {
                CoreDumpReadingEnabledInPreferences = this.CoreDumpReadingEnabledInPreferences,
                HasHalDetectionCompleted = this.HasHalDetectionCompleted, 
                HasHalDetectionFailed = this.HasHalDetectionFailed, 
                HasRestoreBondingListStarted = this.HasRestoreBondingListStarted,
                OriginalMediumConnectionString = this.OriginalMediumConnectionString,
                PreferredUpdateMode = this.PreferredUpdateMode,
                ShouldHandleConnectionLostStatus = this.ShouldHandleConnectionLostStatus,
                AllowDevelopmentPackages = this.AllowDevelopmentPackages,
                Scope = this.Scope,
            };

            // Instruments is initialized on the new session, so only a null source needs guarding;
            // a null source leaves the copy with an empty container instead of null.
            if (this.Instruments != null)
            {
                foreach (StrictSide strictSide in this.Instruments.StrictSides())
                {
                    session.Instruments.Assign(strictSide, this.Instruments.Value(strictSide).Copy());
                }
            }

            if (this.InstrumentsAfterUpgrade != null)
            {
                foreach (StrictSide strictSide in this.InstrumentsAfterUpgrade.StrictSides())
                {
                    // The cast is needed because Copy on the instrument returns a base type.
                    session.InstrumentsAfterUpgrade.Assign(strictSide, (PhoenixCompleteInstrument)this.InstrumentsAfterUpgrade.Value(strictSide).Copy());
                }
            }

            if (this.CoreDumpReadingStatuses != null)
            {
                foreach (StrictSide side in this.CoreDumpReadingStatuses.StrictSides())
                {
                    session.CoreDumpReadingStatuses.Assign(side, (CoreDumpReadingStatus)this.CoreDumpReadingStatuses.Value(side).Copy());
                }
            }

            // Unlike the initialized containers, this one stays null in the copy when the source
            // is null, so null and empty keep their meaning.
            if (this.OriginalConnectionState != null)
            {
                session.OriginalConnectionState = new Sideable<InstrumentConnectionState>();
                foreach (StrictSide strictSide in this.OriginalConnectionState.StrictSides())
                {
                    session.OriginalConnectionState.Assign(strictSide, this.OriginalConnectionState.Value(strictSide).Copy());
                }
            }

            if (this.UpdatePackages != null)
            {
                session.UpdatePackages = new Sideable<UpdatePackageData>();
                foreach (StrictSide strictSide in this.UpdatePackages.StrictSides())
                {
                    session.UpdatePackages.Assign(strictSide, this.UpdatePackages.Value(strictSide).Copy());
                }
            }
            
            // Each side gets a fresh dictionary wrapper, refilled entry by entry through the
            // indexer, so the copy never shares the entry list.
            if (this.UpdatePackagesForIIM != null)
            {
                session.UpdatePackagesForIIM = new Sideable<UpdatePackageDataDict>();
                foreach (StrictSide strictSide in this.UpdatePackagesForIIM.StrictSides())
                {
                    session.UpdatePackagesForIIM.Assign(strictSide, new UpdatePackageDataDict());
                    foreach (UpdatePackageData updatePackageData in this.UpdatePackagesForIIM.Value(strictSide).Entries)
                    {
                        // Keyed by internal instrument model; if two source entries share a model,
                        // the later one replaces the earlier.
                        session.UpdatePackagesForIIM.Value(strictSide)[updatePackageData.Key()] = updatePackageData.Copy();
                    }
                }
            }

            if (this.SideExcludedFromUpgrade != null)
            {
                session.SideExcludedFromUpgrade = new Sideable<bool>();
                // Iterates both sides rather than only the assigned ones, so every side in the
                // copy gets a value.
                foreach (StrictSide strictSide in StrictSides.Both)
                {
                    session.SideExcludedFromUpgrade.Assign(strictSide, this.SideExcludedFromUpgrade.Value(strictSide));
                }
            }

            return session;
        }
    }
}
