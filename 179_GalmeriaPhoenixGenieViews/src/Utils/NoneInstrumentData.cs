using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.GenieViews.Utils {
    /// <summary>
    /// Designer-friendly, empty implementation
    /// of <see cref="IInstrumentData"/> class.
    /// </summary>
    public sealed class NoneInstrumentData : NotifyPropertyChanged, IInstrumentData {
        /// <summary>
        /// Gets the select command. Returns <see langword="null"/> always
        /// because an empty implementation is wanted.
        /// </summary>
        /// <value>The select command.</value>
        /// <remarks>
        /// Since an empty implementation, <see cref="NotifyPropertyChanged"/> is not needed
        /// to override.
        /// </remarks>
        public ObservableSideable<IUICommand> SelectCommand => null;

        /// <summary>
        /// Gets the detect information. Returns <see langword="null"/> always
        /// because an empty implementation is wanted.
        /// </summary>
        /// <value>The detect information.</value>
        /// <remarks>
        /// Since an empty implementation, <see cref="NotifyPropertyChanged"/> is not needed
        /// to override.
        /// </remarks>
        public DetectInformation DetectInfo => null;

        /// <summary>
        /// Gets or sets the smart speaker status
        /// </summary>
        /// <value>The smart speaker status.</value>
        public ConnectDetectStatus SmartSpeakerStatus {
            // With no instrument to report, the status is the type default until a caller sets it,
            // and setting it raises change notification through the backing store.
            get => GetBackingValue<ConnectDetectStatus>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Returns null always because an empty implementation is wanted; bindings must tolerate a
        /// missing battery.
        /// </summary>
        public BatterySideData BatteryInfo => null;

        /// <summary>
        /// No instrument is fitted, so no side is reported; null always.
        /// </summary>
        public StrictSide? FittedSide => null;

        public StrictSide? PhysicalSide => null;
        /// <summary>
        /// Set only by the side-aware constructor; the parameterless constructor leaves it null.
        /// </summary>
        public StrictSide? SelectedSide { get; }

        /// <summary>
        /// Null always, so an empty slot never takes part in a duplicate serial number check.
        /// </summary>
        public StrictSide? IdenticalSerialNumberSide => null;
        
        /// <summary>
        /// Gets or sets the status list. Returns an <see cref="Enumerable.Empty{TResult}"/>.
        /// </summary>
        /// <value>The status list.</value>
        public IEnumerable<ConnectDetectStatus> StatusList {
            // Both constructors fill this with an empty sequence through the parameterless
            // constructor; callers may replace it later.
            get => GetBackingValue<IEnumerable<ConnectDetectStatus>>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets the possible instrument receivers.
        /// </summary>
        /// <value>The possible receivers.</value>
        public List<string> PossibleReceivers => new List<string>();

        /// <summary>
        /// Null rather than an empty list, unlike PossibleReceivers, so consumers must check for
        /// null.
        /// </summary>
        public List<InstrumentFeatureItem> PossibleFittingLevels {
            get => null;
        }
        
        /// <summary>
        /// Null always because an empty implementation is wanted.
        /// </summary>
        public uint[] DemoFlexPossibleInternalModels => null;

        /// <summary>
        /// Gets the image. Returns <see langword="null"/> always
        /// because an empty implementation is wanted.
        /// </summary>
        /// <value>The image.</value>
        /// <remarks>
        /// Since an empty implementation, <see cref="NotifyPropertyChanged"/> is not needed
        /// to override.
        /// </remarks>
        public object Image => null;

        /// <summary>
        /// Gets the left side image.
        /// </summary>
        /// <value>The image left side.</value>
        public object ImageLeftSide => null;

        /// <summary>
        /// Gets the right side image.
        /// </summary>
        /// <value>The image right side.</value>
        public object ImageRightSide => null;

        /// <summary>
        /// Null always, so no image is shown for an empty slot.
        /// </summary>
        public object ImageToShow => null;

        /// <summary>
        /// Gets the communication channel. <see cref="string.Empty"/> is returned always
        /// because an empty implementation is wanted.
        /// </summary>
        /// <value>The communication channel.</value>
        /// <remarks>
        /// Since an empty implementation, <see cref="NotifyPropertyChanged"/> is not needed
        /// to override.
        /// </remarks>
        public string CommunicationChannel => string.Empty;

        /// <summary>
        /// Gets the conflict details. <see cref="string.Empty"/> is returned always
        /// because an empty implementation is wanted.
        /// </summary>
        /// <value>The conflict details.</value>
        /// <remarks>
        /// Since an empty implementation, <see cref="NotifyPropertyChanged"/> is not needed
        /// to override.
        /// </remarks>
        public string ConflictDetails => string.Empty;

        /// <summary>
        /// Gets the correct password. Hard-coded to <see cref="string.Empty"/>.
        /// </summary>
        /// <value>The correct password.</value>
        public string CorrectPassword => string.Empty;

        /// <summary>
        /// Gets the family. <see cref="string.Empty"/> is returned always
        /// because an empty implementation is wanted.
        /// </summary>
        /// <value>The family.</value>
        /// <remarks>
        /// Since an empty implementation, <see cref="NotifyPropertyChanged"/> is not needed
        /// to override.
        /// </remarks>
        public string Family => string.Empty;

        /// <summary>
        /// Gets the firmware version. <see cref="string.Empty"/> is returned always
        /// because an empty implementation is wanted.
        /// </summary>
        /// <value>The firmware version.</value>
        /// <remarks>
        /// Since an empty implementation, <see cref="NotifyPropertyChanged"/> is not needed
        /// to override.
        /// </remarks>
        public string FirmwareVersion => string.Empty;
        /// <summary>
        /// Empty always because an empty implementation is wanted.
        /// </summary>
        public string GapDeviceName => string.Empty;
        /// <summary>
        /// Gets the name of the instrument style. <see cref="string.Empty"/> is returned always
        /// because an empty implementation is wanted.
        /// </summary>
        /// <value>The name of the instrument style.</value>
        /// <remarks>
        /// Since an empty implementation, <see cref="NotifyPropertyChanged"/> is not needed
        /// to override.
        /// </remarks>
        public string InstrumentStyleName => string.Empty;

        /// <summary>
        /// Gets the password. <see cref="string.Empty"/> is returned always
        /// because an empty implementation is wanted.
        /// </summary>
        /// <value>The password.</value>
        /// <remarks>
        /// Since an empty implementation, <see cref="NotifyPropertyChanged"/> is not needed
        /// to override.
        /// </remarks>
        public string Password => string.Empty;

	    /// <summary>
	    /// Plain auto-property without change notification; it starts as null.
	    /// </summary>
	    public string Receiver { get; set; }

        /// <summary>
        /// Gets the serial number. Returns <see langword="null"/> always
        /// because an empty implementation is wanted.
        /// </summary>
        /// <value>The serial number.</value>
        /// <remarks>
        /// Since an empty implementation, <see cref="NotifyPropertyChanged"/> is not needed
        /// to override.
        /// </remarks>
        public string SerialNumber => null;

        /// <summary>
        /// Gets a value indicating whether [allow user to enter password]. Returns <c>false</c>.
        /// </summary>
        /// <value><c>true</c> if [allow user to enter password]; otherwise, <c>false</c>.</value>
        public bool AllowUserToEnterPassword => false;

		/// <summary>
		/// Whether the instrument's current acoustics are supported by the fitting software
		/// </summary>
		public bool HasSupportedAcoustics => true;
        /// <summary>
        /// Gets a value indicating whether this <see cref="IInstrumentData"/> has corrupted
        /// data. Returns <c>false</c>.
        /// </summary>
        /// <value><c>true</c> if this instance has corrupted data; otherwise, <c>false</c>.</value>
        public bool HasCorruptedData => false;

        /// <summary>
        /// Gets a value indicating whether this instance has conflicts. Returns <c>false</c>.
        /// </summary>
        /// <value><c>true</c> if this instance has conflicts; otherwise, <c>false</c>.</value>
        public bool HasConflicts => false;

        /// <summary>
        /// Gets a value indicating whether this <see cref="IInstrumentData"/> has selecable receiver. Returns <c>false</c>.
        /// </summary>
        /// <value><c>true</c> if has selectable receiver; otherwise, <c>false</c>.</value>
        public bool HasSelectableReceiver => false;

        /// <summary>
        /// Gets a value indicating whether the instrument battery level is too low.
        /// Always <see langword="false"/> in this case.
        /// </summary>
        public bool IsBatteryLevelTooLowForFitting => false;

        /// <summary>
        /// Gets a value indicating whether this <see cref="IInstrumentData"/> is a Click/Intuis instrument. Returns <c>false</c>.
        /// </summary>
        /// <value><c>true</c> if this instance is a Click/Intuis instrument; otherwise, <c>false</c>.</value>
        public bool IsDemoFlexInstrument => false;

        /// <summary>
        /// Gets a value indicating whether this instance is different family than selected.
        /// Returns <c>false</c> because an empty implementation is wanted.
        /// </summary>
        /// <value><c>true</c> if this instance is different family than selected; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// Since an empty implementation, <see cref="NotifyPropertyChanged" /> is not needed to override.
        /// </remarks>
        public bool IsDifferentFamilyThanSelected => false;

        /// <summary>
        /// Checks if instrument is the same family as selected, but different group than selected
        /// </summary>
        public bool IsDifferentFamilyGroupThanSelected => false;

        /// <summary>
        /// Gets a value indicating whether this instance is enabled. Returns <c>false</c>.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled => false;

        /// <summary>
        /// Gets a value indicating whether this instance is factory new. Returns <c>false</c>.
        /// </summary>
        /// <value><c>true</c> if this instance is factory new; otherwise, <c>false</c>.</value>
        public bool IsFactoryNew => false;

        /// <summary>
        /// Gets a value indicating if the instrument is in update process (toggler inplace performing save settings)
        /// </summary>
        public bool IsInUpdateProcess => false;

        /// <summary>
        /// Gets a value indicating whether [is legacy]. Returns <c>false</c>.
        /// </summary>
        /// <value><c>true</c> if [is legacy]; otherwise, <c>false</c>.</value>
        public bool IsLegacy => false;

        /// <summary>
        /// Gets a value indicating whether the instrument locked or not
        /// </summary>
        public bool IsPasswordCorrect => true;

        /// <summary>
        /// Gets a value indicating whether the instrument is locked or not 
        /// </summary>
        /// <value><c>true</c> if is locked; otherwise, <c>false</c>.</value>
        public bool IsPasswordProtected => false;

        /// <summary>
        /// Gets a value indicating whether this instance is present. Returns <c>false</c>.
        /// </summary>
        /// <value><c>true</c> if this instance is present; otherwise, <c>false</c>.</value>
        public bool IsPresent => false;

        /// <summary>
        /// Gets a value indicating whether [is real detected device]. Returns <c>false</c>.
        /// </summary>
        /// <value><c>true</c> if [is real detected device]; otherwise, <c>false</c>.</value>
        public bool IsRealDetectedDevice => false;

        /// <summary>
        /// Gets a value indicating whether [require password]. Returns <c>false</c>.
        /// </summary>
        /// <value><c>true</c> if [require password]; otherwise, <c>false</c>.</value>
        public bool RequirePassword => false;
        /// <summary>
        /// An empty slot is never reported as selected.
        /// </summary>
        public bool IsSelected => false;

        /// <summary>
        /// Gets a value indicating whether the device is connected/present when the Pin code protection is enabled.
        /// Returns <c>false</c>.
        /// </summary>
        /// <value><c>true</c> if [is supported]; otherwise, <c>false</c>.</value>
        public bool IsSupported => false;

        /// <summary>
        /// Gets a value indicating whether the device is connected/present when RemoteAssistance is active
        /// </summary>
        public bool IsSupportedInRemoteAssistanceMode => false;

        /// <summary>
        /// Gets the instrument type. <see cref="string.Empty"/> is returned always
        /// because an empty implementation is wanted.
        /// </summary>
        /// <value>The instrument family name.</value>
        /// <remarks>
        /// Since an empty implementation, <see cref="NotifyPropertyChanged"/> is not needed
        /// to override.
        /// </remarks>
        public string InstrumentFamilyName => string.Empty;

        /// <summary>
        /// Gets the serial number display string.
        /// </summary>
        /// <value>The serial number display string.</value>
        public string SerialNumberDisplayString => string.Empty;

        /// <summary>
        /// Gets the firmware version display string.
        /// </summary>
        /// <value>The firmware version display string.</value>
        public string FirmwareVersionDisplayString => string.Empty;

        /// <summary>
        /// Gets a value indicating whether instrument has side recognition visual indicator
        /// </summary>
        public bool HasSideRecognitionVisualIndicator => false;

        /// <summary>
        /// Receivers are never shown, which matches HasSelectableReceiver being false.
        /// </summary>
        public bool ShowReceivers => false;

        public string SmartSpeakerWireLengthDisplayString => string.Empty;

        /// <summary>
        /// Plain auto-property without change notification; it starts as null.
        /// </summary>
        public string SmartSpeakerType { get; set; }

        /// <summary>
        /// An empty slot never reports a wrong-side custom style.
        /// </summary>
        public bool CustomStyleWrongSide() => false;

        #region IEquatable<IInstrumentData> Members
        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// <see langword="true" /> if references are equal (this); otherwise, <see langword="false" />.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        public bool Equals(IInstrumentData other) {
            // Only the same instance is equal, so two separate empty placeholders are never equal
            // even with the same selected side.
            return ReferenceEquals(this, other);
        }
        #endregion

        #region IInstrumentData Members
        /// <summary>
        /// Gets the instrument key.
        /// </summary>
        /// <value>The instrument key.</value>
        public InstrumentKey InstrumentKey { get; } = new InstrumentKey();
        #endregion
        
        /// <summary>
        /// Gets or sets a value indicating whether [show help].
        /// </summary>
        /// <value><c>true</c> if [show help]; otherwise, <c>false</c>.</value>
        public bool ShowHelp {
            // Backed by the notifying store so that help visibility can be bound and toggled.
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoneInstrumentData"/> class.
        /// </summary>
        public NoneInstrumentData() {
            // Gives bindings an empty sequence instead of null for the status list.
            StatusList = Enumerable.Empty<ConnectDetectStatus>();
        }

        /// <summary>
        /// This overload sets SelectedSide; StatusList is filled by the chained
        /// parameterless constructor.
        /// </summary>
        public NoneInstrumentData(StrictSide selectedSide) : this() {
            SelectedSide = selectedSide;
        }
        public InstrumentFeatureItem FittingLevelReceiver {
            // The only writable feature item here, stored in the notifying backing store.
            get => GetBackingValue<InstrumentFeatureItem>();
            set => SetBackingValue(value);
        }
    }
}
