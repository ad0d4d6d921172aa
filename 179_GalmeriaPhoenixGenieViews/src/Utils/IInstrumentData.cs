using System;
using System.Collections.Generic;

using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.Utils;

/// <summary>
/// Information about an instrument.
/// </summary>
public interface IInstrumentData : IEquatable<IInstrumentData>
{
    /// <summary>
    /// Gets the select command.
    /// </summary>
    ObservableSideable<IUICommand> SelectCommand { get; }

    /// <summary>
    /// Gets the InstrumentKey of the instrument.
    /// </summary>
    InstrumentSelectionManager.InstrumentKey InstrumentKey { get; }

    /// <summary>
    /// Gets technical info from the connected device
    /// </summary>
    DetectConnectManager.DetectInformation DetectInfo { get; }

    /// <summary>
    /// Gets or sets the connect detect status for the Wireless Connect Hub (smart speaker).
    /// </summary>
    ConnectDetectStatus SmartSpeakerStatus { get; set; }

    /// <summary>   Gets or sets Connector Type string </summary>
    string SmartSpeakerType { get; set; }

    /// <summary>
    /// Gets the battery information.
    /// </summary>
    /// <value>Battery information.</value>
    BatterySideData BatteryInfo { get; }

    /// <summary>
    /// Gets FittingSide either from session or SSM.
    /// </summary>
    /// <value>FittingSide either from session or SSM.</value>
    StrictSide? FittedSide { get; }

    /// <summary>
    /// Gets physical device selected side
    /// </summary>
    /// <value>
    /// The side.
    /// </value>
    StrictSide? PhysicalSide { get; }

    /// <summary>
    /// Gets selected side (reversed if FittingSide is reversed)
    /// </summary>
    /// <value>
    /// The side.
    /// </value>
    StrictSide? SelectedSide { get; }

    /// <summary>
    /// Gets appropriate side with same serial number
    /// </summary>
    /// <value>
    /// The side.
    /// </value>
    StrictSide? IdenticalSerialNumberSide { get; }

    /// <summary>Gets/Sets the instrument's status to be used when showing the instrument list.</summary>
    IEnumerable<ConnectDetectStatus> StatusList { get; set; }

    /// <summary>
    /// Gets the list of supported and selectable receivers.
    /// </summary>
    [ZENTATRAObsolete]
    List<string> PossibleReceivers { get; }

    /// <summary>
    /// Gets the list of fitting levels available on the instrument
    /// </summary>
    List<InstrumentFeatureItem> PossibleFittingLevels { get; }

    /// <summary>
    /// Gets the list of internal models
    /// </summary>
    uint[] DemoFlexPossibleInternalModels { get; }

    /// <summary>
    /// Gets the general image.
    /// </summary>
    /// <value>The image.</value>
    object Image { get; }

    /// <summary>
    /// Gets the left side image.
    /// </summary>
    /// <value>The image.</value>
    object ImageLeftSide { get; }

    /// <summary>
    /// Gets the right side image.
    /// </summary>
    /// <value>The image.</value>
    object ImageRightSide { get; }

    /// <summary>
    /// Gets the image to show.
    /// </summary>
    /// <value>The image to show.</value>
    object ImageToShow { get; }

    /// <summary>
    /// Gets the communication channel.
    /// </summary>
    /// <value>The communication channel.</value>
    string CommunicationChannel { get; }

    /// <summary>
    /// Gets details about the instrument conflict.
    /// </summary>
    string ConflictDetails { get; }

    /// <summary>
    /// Gets the password for the instrument. Made empty or null if IsPasswordProtected is false.
    /// </summary>
    string CorrectPassword { get; }

    /// <summary>
    /// Gets the device family.
    /// </summary>
    string Family { get; }

    /// <summary>
    /// Gets the firmware version.
    /// </summary>
    /// <value>The firmware version.</value>
    string FirmwareVersion { get; }

    /// <summary>
    /// Gets the name of the Gap Device.
    /// </summary>
    string GapDeviceName { get; }

    /// <summary>
    /// Gets the instrument style name.
    /// </summary>
    /// <value>The name of the instrument style.</value>
    string InstrumentStyleName { get; }

    /// <summary>
    /// Password entered by user, null if user haven't entered one yet or wants to use auto login.
    /// </summary>
    string Password { get; }

    /// <summary>
    /// Gets the selected receiver.
    /// </summary>
    [ZENTATRAObsolete]
    string Receiver { get; }

    /// <summary>
    /// Gets the selected receiver.
    /// </summary>
    InstrumentFeatureItem FittingLevelReceiver { get; }

    /// <summary>
    /// Gets the instrument serial number.
    /// </summary>
    /// <value>The serial number.</value>
    string SerialNumber { get; }

    /// <summary>
    /// Gets a value indicating whether allow user to enter password if null or incorrect.
    /// True until user has not supplied the correct password.
    /// The flag is then false until user chooses to reset the password with password in preferences,
    /// while an instrument is connected or the user explicitly allows asking for a password again.
    /// </summary>
    bool AllowUserToEnterPassword { get; }

    /// <summary>
    /// True if the instrument meets all the following requirements: 
    /// 1) Supports wireless accessory 2) has at least 1 receiver.
    /// </summary>
    bool HasSupportedAcoustics { get; }

    /// <summary>
    /// Whether the instrument provided data looks corrupted
    /// </summary>
    bool HasCorruptedData { get; }

    /// <summary>
    /// If the device has other conflicts than a supported acoustic conflict
    /// </summary>
    bool HasConflicts { get; }

    /// <summary>
    /// True if the instrument has more than one selectable receiver.
    /// </summary>
    bool HasSelectableReceiver { get; }

    /// <summary>
    ///  If the instrument battery level is too low to start a fitting
    /// </summary>
    bool IsBatteryLevelTooLowForFitting { get; }

    /// <summary>
    /// Is the instrument a demoFlex instrument
    /// </summary>
    bool IsDemoFlexInstrument { get; }

    /// <summary>
    /// If the instrument family does not match the selected family
    /// </summary>
    bool IsDifferentFamilyThanSelected { get; }

    /// <summary>
    /// If the instrument family group does not match the selected family group
    /// </summary>
    bool IsDifferentFamilyGroupThanSelected { get; }

    /// <summary>
    /// Gets a value indicating whether this instance is enabled.
    /// </summary>
    /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
    bool IsEnabled { get; }

    /// <summary>
    /// True if chip is not activated.
    /// </summary>
    bool IsFactoryNew { get; }

    /// <summary>
    /// If the local upgrade process is running.
    /// </summary>
    bool IsInUpdateProcess { get; }

    /// <summary>
    /// If the instrument hardware is detected as legacy
    /// </summary>
    bool IsLegacy { get; }

    /// <summary>
    /// If user already supplied matching password or didn't need it
    /// </summary>
    bool IsPasswordCorrect { get; }

    /// <summary>
    /// If this instrument requires entering a password to connect.
    /// </summary>
    bool IsPasswordProtected { get; }

    /// <summary>
    /// True if ProgramPort is not null and LeanDetectThread is not Idle
    /// It means it is on but we don't know if it has passed basic detect
    /// </summary>
    bool IsPresent { get; }

    /// <summary>
    /// If the device is not simulating a communication
    /// </summary>
    bool IsRealDetectedDevice { get; }

    /// <summary>
    /// Indicates if instrument needs password
    /// </summary>
    bool RequirePassword { get; }

    /// <summary>
    /// If the instrument is the device selected by the user
    /// </summary>
    bool IsSelected { get; }

    /// <summary>
    /// True if the instrument is supported for Fitting
    /// </summary>
    bool IsSupported { get; }

    /// <summary>
    /// Gets a value indicating whether this instrument is supported in Remote Assistance Mode.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instrument is supported in Remote Assistance Mode; otherwise, <c>false</c>.
    /// </value>
    bool IsSupportedInRemoteAssistanceMode { get; }

    /// <summary>
    /// Gets a value indicating whether this instrument has a visual indicator to recognize sides.
    /// </summary>
    bool HasSideRecognitionVisualIndicator { get; }

    /// <summary>
    /// Gets the name of the instrument family.
    /// </summary>
    string InstrumentFamilyName { get; }

    /// <summary>
    /// Gets the serial number display string.
    /// </summary>
    string SerialNumberDisplayString { get; }

    /// <summary>
    /// Gets the firmware version display string.
    /// </summary>
    string FirmwareVersionDisplayString { get; }

    /// <summary>
    /// Gets a value indicating whether to show the receivers.
    /// </summary>
    bool ShowReceivers { get; }

    /// <summary>
    /// Gets the smart speaker wire length display string.
    /// </summary>
    string SmartSpeakerWireLengthDisplayString { get; }

    /// <summary>
    /// Returns a value indicating whether an instrument is configured with a wrong plan.
    /// </summary>
    bool CustomStyleWrongSide();
}
