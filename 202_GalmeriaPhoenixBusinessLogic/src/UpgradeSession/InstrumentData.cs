using System.Runtime.Serialization;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

namespace Galmeria.Phoenix.BusinessLogic.UpgradeSession
{
    /// <summary>
    /// Per-side progress of one instrument through detection and upgrade.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    public class InstrumentData
    {
        [DataMember(Order = 10)]
        public bool IsDetectionCompleted { get; set; }

        /// <summary>
        /// This property is true when either the upgrade completed
        /// successfully or when not succesfully (by end of timeout).
        /// To determine if the upgrade succeeded or not, see
        /// the <see cref="IsUpgradeSuccess"/> property.
        /// </summary>
        [DataMember(Order = 20)]
        public bool IsUpgradeCompleted { get; set; }

        /// <summary>
        /// This property is to be set to true if the upgrade succeeded
        /// within the time set by the timeout. The property must be false
        /// when upgrade timeout is entered. The <see cref="IsUpgradeCompleted"/>
        /// property is to be used to know when the upgrade has finished, 
        /// either successfully or with a timeout or by error.
        /// </summary>
        [DataMember(Order = 30)]
        public bool IsUpgradeSuccess { get; set; }

        [DataMember(Order = 40)]
        public bool IsUpgradeStarted { get; set; }

        [DataMember(Order = 50)]
        public InstrumentBase HalDetectedInstrument { get; set; }

        [DataMember(Order = 60)]
        public HiDetectionData DetectedInstrument { get; set; }

        [DataMember(Order = 70)]
        public HiUpgradePackage HIUpgradePackage { get; set; }

        [DataMember(Order = 80)]
        public UpdatePackageIdentificationData IdentificationData { get; set; }

        [DataMember(Order = 90)]
        public string PrimaryUpdatePackageJson { get; set; }

        [DataMember(Order = 100)]
        public string MaintenanceUpdatePackageJson { get; set; }

        /// <summary>
        /// Only IdentificationData is copied deeply; the detected instruments and the upgrade
        /// package are shared with the source.
        /// </summary>
        public InstrumentData Copy()
        {
            return new InstrumentData
                   {
                       IsUpgradeStarted = this.IsUpgradeStarted, 
                       HalDetectedInstrument = this.HalDetectedInstrument, 
                       IsUpgradeCompleted = this.IsUpgradeCompleted, 
                       IsUpgradeSuccess = this.IsUpgradeSuccess, 
                       IsDetectionCompleted = this.IsDetectionCompleted, 
                       DetectedInstrument = this.DetectedInstrument,
                       HIUpgradePackage = this.HIUpgradePackage,
                       IdentificationData = this.IdentificationData?.Copy(),
                       PrimaryUpdatePackageJson = PrimaryUpdatePackageJson,
                       MaintenanceUpdatePackageJson = MaintenanceUpdatePackageJson,
                   };
        }
    }
}
