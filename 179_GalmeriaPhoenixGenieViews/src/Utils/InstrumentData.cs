/*
 * Holds the state of one detected instrument for the detect/connect views, in two kinds of
 * property. Values that views bind to and that change later (side, password, images, status,
 * enabled state) sit in change-notifying backing values. Plain auto-properties are filled in after
 * construction and raise no notification. Selection state is driven by SelectedSide, which also
 * keeps IsSelected and the shown image in step. Password state is worked out on each read from
 * RequirePassword, CorrectPassword and Password. Two instances count as equal by serial number and
 * communication channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;

namespace Galmeria.Phoenix.GenieViews.Utils {
    /// <summary>
    /// Information about one detected instrument, as the detect/connect views show it.
    /// Built by <see cref="InstrumentHelpers"/> from the detect information; the connection module
    /// sets its commands and its selected side.
    /// </summary>
    public sealed class InstrumentData : NotifyPropertyChanged, IInstrumentData {
        private readonly Lazy<IInputConverter>[] converters;

        /// <summary>
        /// IsSelected is set straight from the argument and SelectedSide is left unset. An instance
        /// can therefore start with IsSelected true and no side until SelectedSide is assigned.
        /// IsSupported takes the platform-configuration flag, but its public setter lets callers
        /// change it later.
        /// </summary>
        public InstrumentData(Lazy<IInputConverter>[] converters, InstrumentKey instrumentKey, string communicationChannel,
            bool isLegacy, bool isSupportedByPlatformConfiguration, bool hasConflicts, bool isSelected) {
            this.converters = converters;
            InstrumentKey = instrumentKey;
            CommunicationChannel = communicationChannel;
            IsLegacy = isLegacy;
            IsSupported = isSupportedByPlatformConfiguration;
            HasConflicts = hasConflicts;
            IsSelected = isSelected;
        }

        /// <summary>Identifies this instance in beeps and usage logs.</summary>
        public Guid InstanceGuid { get; } = Guid.NewGuid();

        public ObservableSideable<IUICommand> SelectCommand { get; } = new ObservableSideable<IUICommand>();

        public IUICommand BeepCommand {
            get => GetBackingValue<IUICommand>();
            set => SetBackingValue(value);
        }

        public InstrumentKey InstrumentKey { get; }

        public DetectInformation DetectInfo { get; set; }

        public ConnectDetectStatus SmartSpeakerStatus {
            get => GetBackingValue<ConnectDetectStatus>();
            set => SetBackingValue(value);
        }

        public string SmartSpeakerType {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public BatterySideData BatteryInfo { get; set; }

        public StrictSide? FittedSide { get; set; }

        public StrictSide? ProposedSide { get; set; }

        public int SideWeight { get; set; }

        public StrictSide? PhysicalSide { get; set; }

        /// <summary>
        /// The follow-up steps run only when SetBackingValue reports a change, so assigning the
        /// current side again does nothing. Setting a side makes IsSelected true, and null makes it
        /// false. ImageToShow is then reset to that side's image, falling back to the general
        /// image.
        /// </summary>
        public StrictSide? SelectedSide {
            get => GetBackingValue<StrictSide?>();
            set {
                if (SetBackingValue(value)) {
                    IsSelected = value.HasValue;
                    ImageToShow = SetImageToShow(value);
                }
            }
        }

        public StrictSide? IdenticalSerialNumberSide {
            get => GetBackingValue<StrictSide?>();
            set => SetBackingValue(value);
        }

        public IEnumerable<ConnectDetectStatus> StatusList {
            get => GetBackingValue<IEnumerable<ConnectDetectStatus>>();
            set => SetBackingValue(value);
        }

        public List<string> PossibleReceivers { get; set; }

        public List<InstrumentFeatureItem> PossibleFittingLevels { get; set; }

        public uint[] DemoFlexPossibleInternalModels { get; set; }

        public object Image {
            get => GetBackingValue<object>();
            set => SetBackingValue(value);
        }

        public object ImageLeftSide {
            get => GetBackingValue<object>();
            set => SetBackingValue(value);
        }

        public object ImageRightSide {
            get => GetBackingValue<object>();
            set => SetBackingValue(value);
        }

        /// <summary>The image of the side the instrument is selected on, else the general image (the connection module
        /// sets it again once it has set the three images).</summary>
        public object ImageToShow {
            // If nothing is stored yet, the getter works the image out from SelectedSide without
            // storing it. A later change to Image or the side images is therefore reflected until
            // a value is assigned.
            get => GetBackingValue<object>() ?? SetImageToShow(SelectedSide);
            set => SetBackingValue(value);
        }

        /// <summary>The image for <paramref name="side"/>, else the general image (179's ConnectionModule calls it).</summary>
        public object SetImageToShow(StrictSide? side) => side == StrictSide.Left ? ImageLeftSide ?? Image
            : side == StrictSide.Right ? ImageRightSide ?? Image : Image;

        public string CommunicationChannel { get; }

        public string ConflictDetails { get; set; }

        public string CorrectPassword { get; set; }

        public string Family => InstrumentFamilyName;

        public string FirmwareVersion { get; set; }

        public string GapDeviceName { get; set; }

        public string InstrumentStyleName { get; set; }

        public string Password {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public string Receiver {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public InstrumentFeatureItem FittingLevelReceiver {
            get => GetBackingValue<InstrumentFeatureItem>();
            set => SetBackingValue(value);
        }

        public string SerialNumber { get; set; }

        /// <summary>
        /// This is true only while a password is required and the entered one differs from
        /// CorrectPassword.
        /// </summary>
        public bool AllowUserToEnterPassword => !IsPasswordCorrect;

        public bool HasSupportedAcoustics { get; set; }

        public bool HasCorruptedData { get; set; }

        public bool HasConflicts { get; }

        public bool HasSelectableReceiver { get; set; }

        public bool IsBatteryLevelTooLowForFitting { get; set; }

        public bool IsDemoFlexInstrument { get; set; }

        public bool IsDifferentFamilyThanSelected { get; set; }

        public bool IsDifferentFamilyGroupThanSelected { get; set; }

        public bool IsEnabled {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsFactoryNew { get; set; }

        public bool IsInUpdateProcess { get; set; }

        public bool IsLegacy { get; }

        /// <summary>True when no password is needed or the one entered matches the instrument's.</summary>
        public bool IsPasswordCorrect => !IsPasswordProtected || Password == CorrectPassword;

        /// <summary>
        /// Protection needs both the flag and a non-empty expected password. With RequirePassword
        /// true and CorrectPassword null, the instrument is unprotected, so IsPasswordCorrect is
        /// true whatever Password holds.
        /// </summary>
        public bool IsPasswordProtected => RequirePassword && !string.IsNullOrEmpty(CorrectPassword);

        public bool IsPresent => DetectInfo != null;

        /// <summary>
        /// This is stricter than IsPresent: detect information alone is not enough, an empty or
        /// null channel also fails.
        /// </summary>
        public bool IsRealDetectedDevice => DetectInfo != null && !string.IsNullOrEmpty(CommunicationChannel);

        public bool RequirePassword { get; set; }

        /// <summary>
        /// The private setter means only the constructor and the SelectedSide setter change this.
        /// </summary>
        public bool IsSelected {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public bool IsSupported { get; set; }

        public bool IsSupportedInRemoteAssistanceMode { get; set; }

        public bool HasSideRecognitionVisualIndicator { get; set; }

        public string InstrumentFamilyName { get; set; }

        /// <summary>
        /// These give views an empty string in place of null.
        /// </summary>
        public string SerialNumberDisplayString => SerialNumber ?? string.Empty;

        public string FirmwareVersionDisplayString => FirmwareVersion ?? string.Empty;

        public bool ShowReceivers { get; set; }

        public string SmartSpeakerWireLengthDisplayString { get; set; }

        public bool CustomStyleWrongSide() {
            // A custom instrument is built for one ear (a UniSide one fits either); it is on the wrong side when fitted to the other.
            var side = FittedSide ?? ProposedSide;
            // The fitted side takes priority over the proposed one. For example, with FittedSide
            // null and ProposedSide Right on a custom instrument built for the left ear, the
            // result is true.
            if (!side.HasValue || !InstrumentFeatures.IsCustom(InstrumentKey)) {
                return false;
            }

            var earSidePhysical = InstrumentKey.InstrumentId.EarSidePhysical();
            // A physical ear-side value that matches neither constant gives false.
            return (earSidePhysical == HipcDictionaryData.EarSidePhysicalLeft && side != StrictSide.Left)
                || (earSidePhysical == HipcDictionaryData.EarSidePhysicalRight && side != StrictSide.Right);
        }

        public bool Equals(IInstrumentData other) {
            // Two different instances are equal only when both serial numbers are non-null and
            // identical and their channels match. Instances without a serial number are equal only
            // to themselves.
            return other != null && (ReferenceEquals(this, other)
                || (SerialNumber != null && SerialNumber == other.SerialNumber && CommunicationChannel == other.CommunicationChannel));
        }
    }
}
