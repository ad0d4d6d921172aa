/*
 * Exposes a Cosmos device's identity, versions and boot modes by sending requests over a datagram
 * transport through an OlympusProtocol bound to a ProtocolEndpoint. The constructor and
 * UpdateDevicePath build the same chain (transport, endpoint, protocol), and the query methods
 * read through m_DeviceProtocol, so changing the path replaces the whole chain. Text replies
 * arrive as char arrays cut at the first NUL; numeric replies become Version values. Serial and
 * OEM numbers come from a settings interface that is opened, read and closed, and only in
 * application or service mode.
 */
using System;
using Galmeria.Cosmos.UsbHid;

namespace Galmeria.Cosmos
{
	public abstract class OlympusDevice : CosmosDevice, ICosmosDeviceConnection
	{
		/// <summary>
		/// Rebuilt together with m_DeviceProtocol whenever the path changes, so both share the
		/// current transport.
		/// </summary>
		protected ProtocolEndpoint m_DeviceEndpoint;

		private OlympusProtocol m_DeviceProtocol;

		public abstract void ResetBluecore();
		public abstract bool ShouldBackupBondingData();
		/// <summary>
		/// A component equal to 0 or 255 forces the matching part of
		/// Getdll_to_deviceProtocolVersion to that value; any other value, such as the default
		/// 1.1.1, leaves the protocol's own number.
		/// </summary>
		private Version TestVersionControl = new Version (1, 1, 1);

		/// <summary>
		/// Initializes a new instance of the <see cref="OlympusDevice"/> class.
		/// </summary>
		public OlympusDevice (string devicePath, Guid deviceInterface, bool virtualDevice)
			: base (devicePath, deviceInterface, virtualDevice)
		{
			transport = new DatagramTransport (devicePath);
			// The factory builds a fresh Datagram each time it is called.
			transport.Factory = new DatagramFactory (() => {
				return new Datagram ();
			});
			m_DeviceEndpoint = new ProtocolEndpoint (transport);
			m_DeviceProtocol = new OlympusProtocol (m_DeviceEndpoint);
		}
		public override bool UpdateDevicePath (string devPath)
		{
			// Only a path matching the active filter is taken. On a match the whole chain is
			// rebuilt and a reconnect notification is raised; otherwise nothing changes and false
			// is returned.
			if (deviceFilter.Match (devPath, CosmosDeviceManager.Instance.GetActiveFilter ())) {
				devicePath = devPath;
				transport = new DatagramTransport (devicePath);
				transport.Factory = new DatagramFactory (() => {
					return new Datagram ();
				});
				m_DeviceEndpoint = new ProtocolEndpoint (transport);
				m_DeviceProtocol = new OlympusProtocol (m_DeviceEndpoint);
				ReconnectNotification ();
				return true;
			}

			return false;
		}


		public override bool GetBoard (out string board)
		{
			char[] boardChars;
			if (!m_DeviceProtocol.InfoBoard (out boardChars)) {
				board = "";
				return false;
			}

			string boardRaw = new string (boardChars);
			// Only a NUL after the first character is cut: "ABC\0\0" becomes "ABC", while a reply
			// starting with NUL is kept whole.
			int i = boardRaw.IndexOf ('\0');
			if (i > 0) {
				boardRaw = boardRaw.Remove (i);
			}
			board = boardRaw;

			return true;
		}

		public override bool GetBootloaderVersion (out Version version)
		{
			byte major, minor, patch;
			if (!m_DeviceProtocol.InfoBootloaderVersion (out major, out minor, out patch)) {
				version = new Version (0, 0, 0);
				return false;
			}

			version = new Version (major, minor, patch);
			return true;
		}

		public override bool GetCompanyId (out int company)
		{
			// Company id is not read here, so this always reports failure with -1.
			company = -1;
			return false;
		}

		public override bool GetDeviceMode (out EDeviceMode deviceMode)
		{
			byte status, version_major, version_minor, version_patch;

			// This is the only query that checks for a missing protocol before using it.
			if (m_DeviceProtocol == null || !m_DeviceProtocol.InfoVersion (out status, out version_major, out version_minor, out version_patch)) {
				deviceMode = EDeviceMode.Invalid;
				return false;
			}

			// Status byte 0, 1 or 2 maps to bootloader, application or service. Any other byte
			// yields Invalid, yet true is still returned because the query itself succeeded.
			switch (status) {
			case 0:
				deviceMode = EDeviceMode.Bootloader;
				break;
			case 1:
				deviceMode = EDeviceMode.Application;
				break;
			case 2:
				deviceMode = EDeviceMode.Service;
				break;
			default:
				deviceMode = EDeviceMode.Invalid;
				break;
			}
			return true;
		}

		public override bool GetDeviceOemId (out int oem)
		{
			bool ret = false;
			oem = -1;
			// A cached smartPidOem wins. Otherwise key 4 of target 0, collection 0 is read, and
			// the result is not cached here.
			if (!smartPidOem.HasValue) {
				int? _oem = ReadSettingDirect (0, 0, 4);
				if (_oem.HasValue) {
					oem = _oem.Value;
					ret = true;
				}
			} else {
				oem = smartPidOem.Value;
				ret = true;
			}
			return ret;
		}

		public override bool Getdll_to_deviceProtocolVersion (out Version version)
		{
			#region version_control
			// The three protocol constants shift one slot: NAUTILUS becomes Major, MAJOR becomes
			// Minor and MINOR becomes Patch. For example, TestVersionControl 0.1.255 yields 0, the
			// MAJOR constant and 255.
			byte dll_to_device_protocol_My_Major = m_DeviceProtocol.PROTOCOL_VERSION_NAUTILUS ();
			if (TestVersionControl.Major == 0) {
				dll_to_device_protocol_My_Major = 0;
			}
			if (TestVersionControl.Major == 255) {
				dll_to_device_protocol_My_Major = 255;
			}

			byte dll_to_device_protocol_My_Minor = m_DeviceProtocol.PROTOCOL_VERSION_MAJOR ();
			if (TestVersionControl.Minor == 0) {
				dll_to_device_protocol_My_Minor = 0;
			}
			if (TestVersionControl.Minor == 255) {
				dll_to_device_protocol_My_Minor = 255;
			}

			byte dll_to_device_protocol_My_Patch = m_DeviceProtocol.PROTOCOL_VERSION_MINOR ();
			if (TestVersionControl.Build == 0) {
				dll_to_device_protocol_My_Patch = 0;
			}
			if (TestVersionControl.Build == 255) {
				dll_to_device_protocol_My_Patch = 255;
			}
			#endregion
			version = new Version (dll_to_device_protocol_My_Major, dll_to_device_protocol_My_Minor, dll_to_device_protocol_My_Patch);
			return true;
		}

		public override bool GetFirmwareVersion (out Version version)
		{
			byte status, version_major, version_minor, version_patch;

			if (!m_DeviceProtocol.InfoVersion (out status, out version_major, out version_minor, out version_patch)) {
				version = new Version (0, 0, 0);
				return false;
			}

			version = new Version (version_major, version_minor, version_patch);
			return true;
		}

		public override bool GetExtendedFirmwareVersion (out string Version)
		{
			if (base.GetExtendedFirmwareVersion (out Version)) {
				char[] daysChars;
				char[] hoursChars;
				char[] minutesChars;
				char[] secondsChars;
				if (m_DeviceProtocol.InfoBuild (out daysChars, out hoursChars, out minutesChars, out secondsChars)) {
					// Only the first InfoBuild field is used. With base text "1.2.3" and that
					// field "abc\0" the result is "1.2.3 (abc)". If InfoBuild fails, false is
					// returned although Version already holds the base text.
					string daysRaw = new string (daysChars).TrimEnd ('\0');
					string s = " ("+daysRaw+")";
					Version += s;
					return true;
				}
			}
			return false;
		}

		public override bool GetProduct (out string product)
		{
			char[] productChars;
			if (!m_DeviceProtocol.InfoProduct (out productChars)) {
				product = "";
				return false;
			}

			string productRaw = new string (productChars);
			int i = productRaw.IndexOf ('\0');
			if (i > 0) {
				productRaw = productRaw.Remove (i);
			}
			product = productRaw;

			return true;
		}

		public override bool GetProtocolVersion (out Version version)
		{
			byte major, minor, patch;
			if (!m_DeviceProtocol.InfoProtocolVersion (out major, out minor, out patch)) {
				version = new Version (0, 0, 0);
				return false;
			}

			version = new Version (major, minor, patch);
			return true;
		}

		public override bool GetSerialNumber (out int serial)
		{
			// The serial number is settings key 0 of target 0, collection 0.
			int? ser = ReadSettingDirect(0, 0, 0);
			if (ser.HasValue) {
				serial = ser.Value;
				return true;
			}
			serial = -1;
			return false;
		}

		public override bool GetVendor (out string vendor)
		{
			char[] devChars;
			if (!m_DeviceProtocol.InfoVendor (out devChars)) {
				vendor = "";
				return false;
			}

			string devRaw = new string (devChars);
			int i = devRaw.IndexOf ('\0');
			if (i > 0) {
				devRaw = devRaw.Remove (i);
			}
			vendor = devRaw;

			return true;
		}


		public override bool TestSetdll_to_deviceProtocolVersion (Version version)
		{
			// The stored value only changes what later Getdll_to_deviceProtocolVersion calls
			// report.
			TestVersionControl = version;
			return true;
		}

		public bool RunImageMode (EDeviceMode ImageMode)
		{
			byte status, version_major, version_minor, version_patch;
			if (!m_DeviceProtocol.InfoVersion(out status, out version_major, out version_minor, out version_patch)) {
				return false;
			}

			// The status byte is compared with the enum's numeric value. If the device is already
			// in that mode, nothing is rebooted and true is returned.
			if (status != (int)ImageMode) {
				// This is called before BootRunImage so the reconnect wait is set up before the
				// device restarts.
				this.PrepareForReconnect (10 * 1000);

				byte result;
				if (!m_DeviceProtocol.BootRunImage ((byte)ImageMode, out result)) {
					return false;
				}

				// A zero result means the boot request was refused.
				if (result == 0) {
					return false;
				}

				if (!WaitForReconnect ()) {
					return false;
				}

				// The mode is queried again after reconnecting, and the call succeeds only if the
				// device really reports the requested mode.
				if (!m_DeviceProtocol.InfoVersion(out status, out version_major, out version_minor, out version_patch)) {
					return false;
				}

				if (status != (int)ImageMode) {
					return false;
				}
			}
			return true;
		}

		public bool RunBootloaderMode ()
		{
			return RunImageMode (EDeviceMode.Bootloader);
		}

		public bool RunApplicationMode ()
		{
			return RunImageMode (EDeviceMode.Application);
		}

		public bool RunServiceMode ()
		{
			return RunImageMode (EDeviceMode.Service);
		}


		private int? ReadSettingDirect (byte target, byte collection, ushort key)
		{
			// This uses the stored deviceMode and does not query the device again.
			if (deviceMode == EDeviceMode.Application || deviceMode == EDeviceMode.Service) {
				byte result;
				// A result of 1 means success. The finally block closes the interface only after a
				// successful open, whether the read succeeds, fails or throws.
				if (m_DeviceProtocol.SettingsInterfaceOpen (target, out result) && result == 1) {
					try {
						int value;
						if (m_DeviceProtocol.SettingsInterfaceRead (target, collection, key, out value, out result) && result == 1) {
							return value;
						}
					} finally {
						m_DeviceProtocol.SettingsInterfaceClose (target, out result);
					}
				}
			}
			return null;
		}

		#region protocol_interface_shortcut

		/// <summary>
		/// The instance returned is replaced by UpdateDevicePath, so a held reference stays bound
		/// to the earlier path.
		/// </summary>
		public OlympusProtocol GetOlympusProtocol ()
		{
			return m_DeviceProtocol;
		}

		#endregion
	}
}
