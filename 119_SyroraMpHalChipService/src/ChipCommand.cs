/*
 * Defines the abstract base of all chip commands, which carries a name and flags that tell the
 * service how a command may be handled. It registers every concrete command type so that
 * data-contract serialization can send and rebuild a command held through a ChipCommand-typed
 * reference.
 */
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate;
using Syrora.MpHal.ChipService.ChipCommands.Dfi;
using Syrora.MpHal.ChipService.ChipCommands.LegacyRemoteControl;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    // Each derived command sent as a ChipCommand must appear in this list, because the
    // data-contract serializer fails to serialize or deserialize a subtype it does not know.
    [DataContract]
    [KnownType(typeof(UpdateBondingChipCommand))]
    [KnownType(typeof(ChipParameterChipCommand))]
    [KnownType(typeof(ActionChipCommand))]
    [KnownType(typeof(DfiActionChipCommand))]
    [KnownType(typeof(ChangeModeChipCommand))]
    [KnownType(typeof(HICommandPackageChipCommand))]
    [KnownType(typeof(GetEusScopesChipCommand))]
    [KnownType(typeof(ClearEusChipCommand))]
    [KnownType(typeof(GetFittingSystemDataChipCommand))]
    [KnownType(typeof(GetProgramChipCommand))]
    [KnownType(typeof(HIChipCommand))]
    [KnownType(typeof(HIConfigurationChipCommand))]
    [KnownType(typeof(IdentifyChipCommand))]
    [KnownType(typeof(DetectInfoChipCommand))]
    [KnownType(typeof(DetectChipCommand))]
    [KnownType(typeof(SettingsDocumentChipCommand))]
    [KnownType(typeof(ProgramChangeChipCommand))]
    [KnownType(typeof(ReadUpdateIdChipCommand))]
    [KnownType(typeof(ReadLegacyInstrumentDeviceIdChipCommand))]
    [KnownType(typeof(ResetChipCommand))]
    [KnownType(typeof(SideRecognitionBeepsChipCommand))]
    [KnownType(typeof(WriteImageChipCommand))]
    [KnownType(typeof(ReadRawBinaryChipCommand))]
    [KnownType(typeof(WriteRawBinaryChipCommand))]
    [KnownType(typeof(BootIntoApplicationChipCommand))]
    [KnownType(typeof(ApplyDeviceUpdatePackageChipCommand))]
    [KnownType(typeof(InitializeDeviceUpdateSessionChipCommand))]
    [KnownType(typeof(ConfirmDeviceUpdateChipCommand))]
    [KnownType(typeof(KeepAliveDeviceUpdateChipCommand))]
    [KnownType(typeof(ControlledStateTimeoutChipCommand))]
    [KnownType(typeof(GetRssiChipCommand))]
    [KnownType(typeof(ReadFromCharacteristicChipCommand))]
    [KnownType(typeof(CharacteristicNotificationsChipCommand))]
    [KnownType(typeof(WriteToCharacteristicChipCommand))]
    public abstract class ChipCommand
    {
        public abstract string Name { get; }

        // The setter is private protected, so only subclasses inside this assembly can set the
        // flag and other callers can only read it. It stays false unless a subclass sets or
        // overrides it.
        public virtual bool IsControlCommand { get; private protected set; }

        // Same access rule as IsControlCommand: it is false by default and only a subclass in this
        // assembly can change it.
        public virtual bool IsInteractiveCommand { get; private protected set; }

        // Subclasses opt in by overriding this property, and every command that does not override
        // it reports false.
        public virtual bool IsMergable => false; // Default for backwards compatability

        protected ChipCommand()
        { }
    }
}
