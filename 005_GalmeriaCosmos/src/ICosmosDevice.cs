using System;
using System.Runtime.InteropServices;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// The interface provides access to all Nautilus interfaces.
    /// </summary>
    /// <remarks>
    /// The interface is only to be used to set up interfaces to use - use the interfaces and not this interface after that.
    /// </remarks>
    public interface ICosmosDevice
    {
        #region Property interface
        /// <summary>
        /// Read the firmware version.
        /// </summary>
        /// <param name="version">The firmware version</param>
        /// <returns>
        /// True if successfull.
        /// </returns>
        bool GetFirmwareVersion(out System.Version version);

        /// <summary>
        /// Read the detailed firmware version.
        /// </summary>
        /// <param name="Version">The firmware version</param>
        /// <returns>
        /// True if successfull.
        /// </returns>
        bool GetExtendedFirmwareVersion(out string Version);

        /// <summary>
        /// Read the device mode e.g. Application or Bootloader.
        /// </summary>
        bool GetDeviceMode(out EDeviceMode deviceMode);

        /// <summary>
        /// Get the value of the safe mode status property. If safe mode is active this indicate the safe mode cause.
        /// In SafeMode the following restrictions apply:
        /// - No reprogramming
        /// - No NV memory access
        /// - Reduced Number of NPI commands available
        /// - Module call access enabled
        /// </summary>
        bool GetDeviceSafeModeStatus(out bool IsInSafeMode, out string SafeModeCause);

        /// <summary>
        /// Read the unique identifier.
        /// </summary>
        /// <param name="id">The device ID.</param>
        /// <returns>
        /// True if successfull.
        /// </returns>
        bool GetUniqueIdentifier(out byte[] id);

        /// <summary>
        /// Read the COSMOS Device Path identifier. This is a string identifier composed of GUID, Vendor ID, Product ID, and revision.
        /// </summary>
        /// <param name="DevicePath">The Device Path</param>
        /// <returns>
        /// True if successfull.
        /// </returns>
        bool GetDevicePath(out string DevicePath);

        /// <summary>
        /// Get the Device serial number the COSMOS software is connected to. 
        /// Legacy NativeHidGetSerialNumber call
        /// </summary>
        bool GetSerialNumber(out Int32 serial);

        /// <summary>
        /// Get the usb product name of the Device the COSMOS software is connected to.
        /// </summary>
        bool GetProduct(out string product);

        /// <summary>
        /// Get the company identifier supplied during the enumeration process.
        /// Legacy NativeHidGetCompany call.
        /// </summary>
        bool GetCompany(out Int32 company);

        /// <summary>
        /// Get the Device product ID
        /// Legacy NativeHidGetProduct call
        /// </summary>
        bool GetProduct(out Int32 product);

        /// <summary>
        /// Get the Device brand ID
        /// </summary>
        bool GetBrand(out Int32 brand);

        /// <summary>
        /// Get the Device vendor name.
        /// </summary>
        bool GetVendor(out string vendor);

        /// <summary>
        /// This property identifies the preconfigured settings for the Device.
        /// The manufacturer provides this value in the range 0-65535 describing a brand or model identification and is factory set.
        /// A value of 0 signifies manufacturer preconfigured and cannot be configured by the hearing healthcare professional. This property is not writeable in Device.
        /// Legacy NativeHidGetOEMID call
        /// </summary>
        bool GetOemId(out Int32 oem);

        /// <summary>
        /// This property identifies the manufacturer of the Device interfacing to the COSMOS communication framework at software level
        /// The manufacturer provides this value in the range 0-65535 describing the manufacturer.
        /// This property is factory set, is used as a means of accessprotection and is not writeable in Device.
        /// Legacy NativeHidGetCompanyID call
        /// </summary>
        bool GetCompanyId(out Int32 company);

        /// <summary>
        /// Get the name of the piece of hardware that share the same software platform
        /// </summary>
        /// <param name="board">name of the piece</param>
        /// <returns>true if successful</returns>
        /// Legacy NativeHidGetBoard
        bool GetBoard(out string board);

        /// <summary>
        /// Get the communication protocol version supported by the device FW.
        /// This version must compatible with the dll_to_device protocol version.
        /// </summary>
        /// <param name="version">The devive protocol version</param>
        /// <returns>true if successful.</returns>
        bool GetProtocolVersion(out System.Version version);

        /// <summary>
        /// Get this dll supported device protocol version.
        /// </summary>
        /// <param name="version">The dll protocol version.</param>
        /// <returns>true if successful.</returns>
        bool Getdll_to_deviceProtocolVersion(out System.Version version);

        /// <summary>
        /// Set the dll supported device protocol version (only for testing purposes).
        /// </summary>
        /// <param name="version">The dll protocol version.</param>
        /// <returns>true if successful.</returns>
        bool TestSetdll_to_deviceProtocolVersion(System.Version version);

        /// <summary>
        /// Read a string representing the product category of the connected Device (E.g. HI)
        /// </summary>
        /// <param name="ProductCategory">The product category string</param>
        /// <returns>True if successfull</returns>
        bool GetProductCategory(out string ProductCategory);

        /// <summary>
        /// Read a string representing the device type information of the connected Device (E.g. PROCEED_HI_250)
        /// </summary>
        /// <param name="DeviceTypeInformation">The device type information string</param>
        /// <returns>True if successfull</returns>
        bool GetDeviceTypeInformation(out string DeviceTypeInformation);
        #endregion

        #region Compositions
        /// <summary>
        /// Get the interface for FW update related functionality.
        /// </summary>
        IFirmwareUpgrade FirmwareUpgrade { get; }

        /// <summary>
        /// Get the interface collection for application settings. Use the methods in this interface to copy values to the actual settings objects.
        /// </summary>
        ISettings Settings { get; }

        /// <summary>
        /// Get the interface for For Nautilus textual UI handling (The NTUI framework).
        /// </summary>
        INautilusTextual NautilusTextual { get; }

        /// <summary>
        /// Get the developer interface collection for access to firmware interfaces and internals.
        /// </summary>
        ICosmosDeveloper Developer { get; }

        /// <summary>
        /// Get the interface collection for Bluetooth support.
        /// </summary>
        IBluetooth Bluetooth { get; }

        /// <summary>
        /// Get the interface to the master role BLE stack.
        /// </summary>
        IBLEMaster BLEMaster { get; }

        /// <summary>
        /// Get the interface to the master role BLE stack in the Clarity device
        /// </summary>
        IOBLEMaster OBLEMaster { get; }

        /// <summary>
        /// Get the interface collection for all Nautilus fitting support interfaces.
        /// </summary>
        IFittingDevice Fitting { get; }

        /// <summary>
        /// Get the Nearlink interface for direct Nearlink application messaging.
        /// </summary>
        INearlink Nearlink { get; }

        /// <summary>
        /// Get the Aurora interface for access to Aurora device.
        /// </summary>
        IAurora Aurora { get; }
        #endregion

        #region Support methods.
        /// <summary>
        /// Enables the use of specialized composite interface definitions in addition to the established ones such as BLEMaster, ss.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>An object adhering to the specified interface</returns>
        T QueryInterface<T>();

        /// <summary>
        /// Open the device. This will prepare the device interface and memory mapped data connection between the application
        /// and the COSMOS data exchange API device drivers.
        /// Repeated openings without closure will be ignored.
        /// </summary>
        void Open();

        /// <summary>
        /// Close the device. This will close all device handles and resources related can be deinitialized.
        /// If the device is not open close calls will be treated harmlessly.
        /// </summary>
        void Close();

        /// <summary>
        /// Get the open or close state of the interface.
        /// After instantiation the state is closed.
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Dispose. 
        /// </summary>
        void Dispose();

        #endregion

        #region Experimental stuff
        /// <summary>
        /// Extended master interface with scan pause and resume; it is also an IBLEMaster.
        /// </summary>
        IBLEMaster2 BLEMaster2 { get; }
        #endregion

        /// <summary>
        /// Access to the device usage log.
        /// </summary>
        IUsageLog GetUsageLog { get; }

        /// <summary>
        /// Get the device path to host dll is connect to
        /// </summary>
        string GetDeviceLocation { get; }
    }
}
