/*
 * Wraps a single dongle device (ICosmosDevice) as a BLE fitting device and BLE master, forwarding
 * scanning, connection, crypto, identity and firmware calls to it. Most device calls first take
 * one of two slots of a shared semaphore and check that the device is open, then release the slot
 * in a finally. ResetAsync takes both slots to shut everyone else out while it runs. Open checks
 * the device's mode, BLE support and protocol version before marking the device as opened by the
 * application, and Close undoes its LED and button settings. Device manager arrival and removal
 * events update presence, reopen the device when needed and raise ConnectionStatusChanged, while
 * firmware upgrade events are re-raised with this object as sender.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Version = System.Version;
using System.Threading;

using Galmeria.Cosmos;

namespace Galmeria.Nebula.Programmer
{

	/// <summary>
	/// Holds one dongle for its whole life, and caches one fitting service per BLE connection.
	/// </summary>
	public class BLEFittingDevice : IBLEFittingDevice, IBLEMaster2, IBLEMaster
	{
		/// <summary>
		/// Starts with two free slots, so up to two guarded calls can run at once. The async
		/// methods keep their slot across the awaited device call.
		/// </summary>
		private SemaphoreSlim rwLock = new SemaphoreSlim(2);


		private ICosmosDevice cosmosDevice;

		/// <summary>
		/// With -1 the build check against this constant can never fail, because Version.Build is
		/// never below -1. So only the required build reported by the device layer decides.
		/// </summary>
		const int requiredDongleBuild = -1;

		/// <summary>
		/// Set only after Open passes every check, and cleared first thing in Close. It decides
		/// whether a re-arrived device is reopened and whether connection status events are raised.
		/// </summary>
		bool openByApplication;
		/// <summary>
		/// Starts true in the constructor. It goes false on removal and back to true only after a
		/// successful reopen on arrival.
		/// </summary>
		bool devicePresent;

		/// <summary>
		/// In milliseconds. When a slot is not free within this time, each guarded method throws
		/// ApplicationException instead of waiting forever.
		/// </summary>
		const int LOCK_TIME_OUT = 10000;	// max wait time to acquire the lock.

		/// <summary>
		/// Because of Conditional("TRACE"), calls to this method and the evaluation of their
		/// arguments are dropped when TRACE is not defined at build time.
		/// </summary>
		[System.Diagnostics.Conditional("TRACE")]
		static void TraceInfo(string format, params object[] args)
		{
			TraceService.Get("Galmeria.Nebula.Programmer.BLEFittingDevice").Information(0, format, args);
		}

		[System.Diagnostics.Conditional("TRACE")]
		static void TraceWarn(string message)
		{
			TraceService.Get("Galmeria.Nebula.Programmer.BLEFittingDevice").Warning(0, message);
		}

		static TraceActivity TraceActivity(string message)
		{
			return new TraceActivity("Galmeria.Nebula.Programmer.BLEFittingDevice", message);
		}

		static TraceWaiter TraceWaiter(string message)
		{
			return new TraceWaiter("Galmeria.Nebula.Programmer.BLEFittingDevice", message);
		}

		/// <summary>
		/// Guarded by locking on the dictionary itself, not by rwLock. Keyed by connection so that
		/// repeated GetFitting calls return the same service.
		/// </summary>
		Dictionary<IBLEConnection, IBLEFittingService> fittingServices = new Dictionary<IBLEConnection, IBLEFittingService>();


		/// <summary>
		/// These three events start with an empty delegate, so the forwarding handlers can raise
		/// them without a null check.
		/// </summary>
		public event EventHandler<FirmwareProgressEventArgs> ProgressChanged = delegate { };
		public event EventHandler UploadSucceeded = delegate { };
		public event EventHandler<UpgradeFailedEventArgs> UploadFailed = delegate { };

		/// <summary>
		/// Subscribes to the global device manager for arrival and removal, and to the firmware
		/// upgrade module if the device has one. The device is assumed present at construction.
		/// </summary>
		public BLEFittingDevice(ICosmosDevice cosmosDevice)
		{
			this.cosmosDevice = cosmosDevice;
			CosmosDeviceManager.Instance.DeviceRemoved += Instance_DeviceRemoved;
			CosmosDeviceManager.Instance.DeviceArrived += Instance_DeviceArrived;
			devicePresent = true;

			if (cosmosDevice.FirmwareUpgrade != null)
			{
				cosmosDevice.FirmwareUpgrade.ProgressChanged += FWU_ProgressChanged;
				cosmosDevice.FirmwareUpgrade.UploadSucceeded += FWU_UploadSucceeded;
				cosmosDevice.FirmwareUpgrade.UploadFailed += FWU_UploadFailed;
				cosmosDevice.FirmwareUpgrade.ReportDeviceIntegrity += FWU_ReportDeviceIntegrity;
			}
		}

		/// <summary>
		/// Detaches every handler the constructor attached, using the same null check on the
		/// firmware upgrade module.
		/// </summary>
		~BLEFittingDevice()
		{
			CosmosDeviceManager.Instance.DeviceRemoved -= Instance_DeviceRemoved;
			CosmosDeviceManager.Instance.DeviceArrived -= Instance_DeviceArrived;

			if (cosmosDevice.FirmwareUpgrade != null)
			{
				cosmosDevice.FirmwareUpgrade.ProgressChanged -= FWU_ProgressChanged;
				cosmosDevice.FirmwareUpgrade.UploadSucceeded -= FWU_UploadSucceeded;
				cosmosDevice.FirmwareUpgrade.UploadFailed -= FWU_UploadFailed;
				cosmosDevice.FirmwareUpgrade.ReportDeviceIntegrity -= FWU_ReportDeviceIntegrity;
			}
		}

		public bool DevicePresent
		{
			get { return devicePresent; }
		}

		/// <summary>
		/// Reacts only to this object's own device, and only if the application had opened it. Any
		/// failure in Open is swallowed, which leaves devicePresent false and raises no event.
		/// </summary>
		private void Instance_DeviceArrived(object sender, EventArgs<ICosmosDevice> e)
		{
			if (e.Item == cosmosDevice && openByApplication)
			{
				try
				{
					Open();
					devicePresent = true;

					if (ConnectionStatusChanged != null)
						ConnectionStatusChanged(this, new DeviceConnection { connected = true, linkQuality = 100 });
				}
				catch (Exception)
				{ }
			}
		}

		/// <summary>
		/// Only marks the device absent and notifies listeners. It does not call Close, so
		/// openByApplication stays set and a later arrival triggers a reopen.
		/// </summary>
		private void Instance_DeviceRemoved(object sender, EventArgs<ICosmosDevice> e)
		{
			if (e.Item == cosmosDevice)
			{
				devicePresent = false;

				if (openByApplication && ConnectionStatusChanged != null)
					ConnectionStatusChanged(this, new DeviceConnection { connected = false, linkQuality = 0 });

				// No need to close, must have been removed already.
				// Updated expectation. After a dongle update, autoconnect could be on and the device is unexpectedly closed.
			}
		}

		public bool IsOpen
		{
			get { return cosmosDevice.IsOpen; }
		}

		/// <summary>
		/// Runs its checks in order: open, mode, BLE support, then protocol version. Any failure
		/// throws before openByApplication is set, so a failed Open is not treated as opened by the
		/// application.
		/// </summary>
		public void Open()
		{
			// Wait is synchronous, so a caller blocks for up to LOCK_TIME_OUT while both slots are
			// held elsewhere.
			if (! rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				using (TraceActivity("Open"))
				{
					if (!cosmosDevice.IsOpen)
					{
						try
						{
							// An IOException from opening the device is rethrown as a link
							// exception of cause DeviceConnection, keeping its message.
							cosmosDevice.Open();
						}
						catch (System.IO.IOException e)
						{
							throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, e.Message);
						}
					}

					EDeviceMode mode;
					System.Version version, requiredVersion;

					// The persistent store free count is only written to the trace here. Its
					// return value is not checked.
					IPersistentStore ps = cosmosDevice.QueryInterface<IPersistentStore>();
					if (ps != null)
					{
						ushort FreeCount;
						ps.GetPsFreeCount(out FreeCount);
						TraceInfo("PS free amount = {0}", FreeCount);
					}

					// Fails both when the mode cannot be read and when it reads as anything other
					// than Application.
					if (!cosmosDevice.GetDeviceMode(out mode) || (mode != EDeviceMode.Application))
					{
						throw new ALRETRAException(ExceptionCause.WrongMode, "FittingLINK dongle is not in application mode");
					}

					if (cosmosDevice.BLEMaster == null)
					{
						throw new ALRETRAException(ExceptionCause.WrongMode, "FittingLINK dongle FW is not BLE ready");
					}

					// The return value is ignored here, so requiredVersion is whatever the out
					// parameter holds even if the call fails.
					cosmosDevice.Getdll_to_deviceProtocolVersion(out requiredVersion);

					if (!cosmosDevice.GetProtocolVersion(out version))
					{
						cosmosDevice.Close();
						throw new ALRETRALinkException(LinkExceptionCause.DeviceConnection, "Could not retrieve dongle version");
					}

					// Major and minor must match exactly. For example, required 2.3.5 against an
					// actual 2.4.9 fails on the minor number, and the device is closed before the
					// throw.
					if ((version.Major != requiredVersion.Major) ||
						(version.Minor != requiredVersion.Minor))
					{
						cosmosDevice.Close();
						throw new ALRETRAException(ExceptionCause.ProtocolVersionMismatch, String.Format(
						"Programmer interface: protocol version mismatch.\n" +
						"Expected device protocol: {0}.{1}.{2}. Actual device protocol: {3}.{4}.{5}",
							requiredVersion.Major, requiredVersion.Minor, requiredVersion.Build,
							version.Major, version.Minor, version.Build));
					}
					// Build only has to be at least the required build. For example, with 2.3.5
					// required, an actual 2.3.4 fails and 2.3.7 passes.
					if ((version.Build < requiredDongleBuild) || (version.Build < requiredVersion.Build))
					{
						cosmosDevice.Close();
						throw new ALRETRAException(ExceptionCause.ProtocolVersionMismatch, String.Format(
						"Programmer interface: protocol version mismatch.\n" +
						"Expected device protocol: {0}.{1}.{2}. Actual device protocol: {3}.{4}.{5}",
							requiredVersion.Major, requiredVersion.Minor, requiredVersion.Build,
							version.Major, version.Minor, version.Build));
					}

					openByApplication = true;

					// After a successful open, the LED named "Blue" is turned on and "Button1" is
					// disabled. Close reverses both. A controller or an entry with that name may
					// be absent, in which case it is skipped.
					ILedController leds = cosmosDevice.QueryInterface<ILedController>();
					if (leds != null)
					{
						ILedControl blue = Array.Find(leds.Leds, led => led.Name == "Blue");
						if (blue != null)
						{
							blue.Enable(true);
						}
					}

					IButtonController buttons = cosmosDevice.QueryInterface<IButtonController>();
					if (buttons != null)
					{
						IButtonControl button = Array.Find(buttons.Buttons, button1 => button1.Name == "Button1");
						if (button != null)
						{
							button.Enable(false);
						}
					}
				}
			}
			finally
			{
				rwLock.Release();
			}
		}

		/// <summary>
		/// Clears openByApplication before anything else, so a later device arrival does not reopen
		/// the device. The device itself is closed only if it is currently open.
		/// </summary>
		public void Close()
		{
			if (!rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				using(TraceActivity("Close"))
				{
					openByApplication = false;

					if (cosmosDevice.IsOpen)
					{
						try
						{
							ILedController leds = cosmosDevice.QueryInterface<ILedController>();
							if (leds != null)
							{
								ILedControl blue = Array.Find(leds.Leds, led => led.Name == "Blue");
								if (blue != null)
								{
									blue.Enable(false);
								}
							}

							IButtonController buttons = cosmosDevice.QueryInterface<IButtonController>();
							if (buttons != null)
							{
								IButtonControl button = Array.Find(buttons.Buttons, button1 => button1.Name == "Button1");
								if (button != null)
								{
									button.Enable(true);
								}
							}
							IPersistentStore ps = cosmosDevice.QueryInterface<IPersistentStore>();
							if (ps != null)
							{
								ushort FreeCount;
								ps.GetPsFreeCount(out FreeCount);
								TraceInfo("PS free amount = {0}", FreeCount);
								// The store is cleaned up with false here, while PsCleanup passes
								// true.
								ps.Cleanup(false);
							}
						}
						catch (Exception e)
						{
							// An IOException is swallowed only when the device has already closed,
							// for example after being unplugged mid-call. Any other exception, or
							// an IOException while still open, is rethrown.
							if (e is IOException == false || cosmosDevice.IsOpen)
								throw;
						}
						finally
						{
							// Runs whether or not the LED, button or store steps threw, so the
							// device is always closed once this branch is entered.
							cosmosDevice.Close();
						}
					}
			}
			}
			finally
			{
				rwLock.Release();
			}
		}

		public ICosmosDevice CosmosDevice { get { return cosmosDevice; } }

		#region IBLEMaster Members

		public int MaxConnections
		{
			get { return cosmosDevice.BLEMaster2.MaxConnections; }
		}

		public int CurrentConnections
		{
			get { return cosmosDevice.BLEMaster2.CurrentConnections; }
		}

		/// <summary>
		/// Distinguishes a removed device from one that is present but closed, using devicePresent.
		/// It throws InvalidOperationException in both cases and does nothing when the device is
		/// open.
		/// </summary>
		internal void CheckConnected()
		{
			if (!cosmosDevice.IsOpen)
			{
				if(!devicePresent)
					throw new InvalidOperationException("BLE device is no longer present");
			
				throw new InvalidOperationException("BLE device present but not connected");
			}
		}

		public async Task<BLELocalAddress> SetLocalAddressAsync(BLELocalAddress address)
		{
			if (! rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				CheckConnected();
				return await cosmosDevice.BLEMaster2.SetLocalAddressAsync(address);
			}
			finally
			{
				rwLock.Release();
			}
		}

		public async Task StartScanningAsync(ScanningParams scanningParams)
		{
			if (!rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				CheckConnected();
				await cosmosDevice.BLEMaster2.StartScanningAsync(scanningParams);
			}
			finally
			{
				rwLock.Release();
			}
		}

		public async Task StopScanningAsync()
		{
			if (!rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				CheckConnected();
				await cosmosDevice.BLEMaster2.StopScanningAsync();
			}
			finally
			{
				rwLock.Release();
			}
		}

		/// <summary>
		/// When the BLEMaster2 runtime type has no public PauseScanning method, this completes
		/// without taking the lock or touching the device. ResumeScanning follows the same pattern.
		/// </summary>
		public async Task PauseScanning()
		{
			if (FuncExistsInIF(cosmosDevice.BLEMaster2, "PauseScanning"))
			{
				if (!rwLock.Wait(LOCK_TIME_OUT))
				{
					throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
				}

				try
				{
					CheckConnected();
					await cosmosDevice.BLEMaster2.PauseScanning();
				}
				finally
				{
					rwLock.Release();
				}
			}
		}

		public async Task ResumeScanning()
		{
			if (FuncExistsInIF(cosmosDevice.BLEMaster2, "ResumeScanning"))
			{
				if (!rwLock.Wait(LOCK_TIME_OUT))
				{
					throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
				}

				try
				{
					CheckConnected();
					await cosmosDevice.BLEMaster2.ResumeScanning();
				}
				finally
				{
					rwLock.Release();
				}
			}
		}

		/// <summary>
		/// No lock is taken. FreeCount is 0 and the result is false when the device exposes no
		/// persistent store.
		/// </summary>
		public bool PsGetFreeCount(out ushort FreeCount)
		{
			CheckConnected();
			FreeCount = 0;
			
			IPersistentStore ps = cosmosDevice.QueryInterface<IPersistentStore>();
			if (ps != null)
			{
				return ps.GetPsFreeCount(out FreeCount);
			}
			return false;
		}

		public void PsCleanup()
		{
			CheckConnected();
			
			IPersistentStore ps = cosmosDevice.QueryInterface<IPersistentStore>();
			if (ps != null)
			{
				ps.Cleanup(true);
			}
		}

		/// <summary>
		/// Looks up a public method by name on the object's runtime type. An
		/// AmbiguousMatchException, thrown when several overloads share the name, still counts as
		/// found, and any other exception counts as not found.
		/// </summary>
		bool FuncExistsInIF(object inf, string functionName)
		{
			bool retVal = false;

			try
			{
				retVal = (inf.GetType().GetMethod(functionName) != null);
			}
			catch (Exception ex)
			{
				if (ex is System.Reflection.AmbiguousMatchException) retVal = true;
			}

			return retVal;
		}

		public async Task AddAdvReportFilterAsync(byte adType, ushort interval, byte[] pattern)
		{
			if (!rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				CheckConnected();
				await cosmosDevice.BLEMaster2.AddAdvReportFilterAsync(adType, interval, pattern);
			}
			finally
			{
				rwLock.Release();
			}
		}

		public async Task ClearAdvReportFilterAsync()
		{
			if (!rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				CheckConnected();
				await cosmosDevice.BLEMaster2.ClearAdvReportFilterAsync();
			}
			finally
			{
				rwLock.Release();
			}
		}

		/// <summary>
		/// The remove before the add means that subscribing the same handler twice leaves it
		/// attached only once. LinkChanged below does not do this.
		/// </summary>
		public event EventHandler<AdvertiseEventArgs> AdvertiseInd
		{
			add { cosmosDevice.BLEMaster2.AdvertiseInd -= value; cosmosDevice.BLEMaster2.AdvertiseInd += value; }
			remove { cosmosDevice.BLEMaster2.AdvertiseInd -= value; }
		}

		public IBLEConnection GetConnection(BdAddr bdAddr)
		{
			IBLEConnection retVal = null;
		
			if (!rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				CheckConnected();
				retVal = cosmosDevice.BLEMaster2.GetConnection(bdAddr);
			}
			finally
			{
				rwLock.Release();
			}

			return retVal;
		}

		public IEnumerable<IBLEConnection> GetConnections()
		{
			IEnumerable<IBLEConnection> retVal = null;

			if (!rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				CheckConnected();
				retVal = cosmosDevice.BLEMaster2.GetConnections();
			}
			finally
			{
				rwLock.Release();
			}

			return retVal;
		}

		#region IBLEMaster Members


		public event EventHandler<LinkChangedEventArgs> LinkChanged
		{
			add { cosmosDevice.BLEMaster2.LinkChanged += value; }
			remove { cosmosDevice.BLEMaster2.LinkChanged -= value; }
		}
		#endregion

		#endregion

		/// <summary>
		/// Neither this method nor the two version readers below take the lock or call
		/// CheckConnected. On a failed read, this one returns the value 255 cast to EDeviceMode
		/// instead of throwing.
		/// </summary>
		public EDeviceMode ReadDeviceMode()
		{
			EDeviceMode mode;

			if (CosmosDevice.GetDeviceMode(out mode))
			{
				return mode;
			}
			else
			{
				return (EDeviceMode)255;
			}
		}

		/// <summary>
		/// Returns 0.0.0 rather than null when the version cannot be read, unlike
		/// ReadFirmwareVersion, which returns null.
		/// </summary>
		public Version ReadProtocolVersion()
		{
			Version version;

			if (CosmosDevice.GetProtocolVersion(out version))
			{
				return version;
			}
			else
			{
				return new Version(0, 0, 0);
			}
		}

		public Version Getdll_to_deviceProtocolVersion()
		{
			Version version;

			if (CosmosDevice.Getdll_to_deviceProtocolVersion(out version))
			{
				return version;
			}
			else
			{
				return new Version(0, 0, 0);
			}
		}

		/// <summary>
		/// This and the other Read methods below return null, or -1 for the serial number, when the
		/// device call reports failure. They throw when the device is not open or the lock times
		/// out.
		/// </summary>
		public string ReadProductName()
		{
			string productName = null;

			if (!rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				CheckConnected();
				string product;
				if (cosmosDevice.GetProduct(out product))
				{
					productName = product;
				}
			}
			finally
			{
				rwLock.Release();
			}

			return productName;
		}

		public Version ReadFirmwareVersion()
		{
			Version firmwareVersion = null;

			if (!rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				CheckConnected();
				Version version;
				if (cosmosDevice.GetFirmwareVersion(out version))
				{
					firmwareVersion = version;
				}
			}
			finally
			{
				rwLock.Release();
			}
			
			return firmwareVersion;
		}

		public string ReadHardwareVersion()
		{
			string hardwareVersion = null;

			if (!rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				CheckConnected();
				string board;
				if (cosmosDevice.GetBoard(out board))
				{
					hardwareVersion = board;
				}
			}
			finally
			{
				rwLock.Release();
			}

			return hardwareVersion;
		}

		public int ReadSerialNumber()
		{
			int serialNumber = -1;

			if (!rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				CheckConnected();
				int number;
				if (cosmosDevice.GetSerialNumber(out number))
				{
					serialNumber = number;
				}
			}
			finally
			{
				rwLock.Release();
			}

			return serialNumber;
		}

		/// <summary>
		/// Creates the service on first request for a connection and reuses it after that. The
		/// dictionary lock makes check-then-add atomic across threads.
		/// </summary>
		public IBLEFittingService GetFitting(IBLEConnection connection)
		{
			IBLEFittingService res = null;
		
			lock (fittingServices)
			{
				if (!fittingServices.TryGetValue(connection, out res))
				{
					res = new BLEFittingService(this, connection);
					fittingServices.Add(connection, res);
				}
			}

			return res;
		}

		/// <summary>
		/// Waits for both semaphore slots so that no other guarded call can run during the reset.
		/// If a wait times out, the reset still goes ahead with fewer slots held.
		/// </summary>
		public async Task<bool> ResetAsync()
		{
			int gotLock = 0;

			gotLock += (await rwLock.WaitAsync(LOCK_TIME_OUT)) ? 1 : 0;		// BLELink level access to ensure state.
			gotLock += (await rwLock.WaitAsync(LOCK_TIME_OUT)) ? 1 : 0;		// IO level access to prevent any call to device.

			// The slots taken above are released in the finally, even if ResetAsync throws.
			bool retVal;
			try
			{
				retVal = await cosmosDevice.BLEMaster2.ResetAsync();
			}
			finally
			{
				// Releases exactly the number of slots obtained. For example, if the first wait
				// succeeded and the second timed out, gotLock is 1 and one slot is released.
				if (gotLock > 0) rwLock.Release(gotLock);
			}
			return retVal;
		}

		/// <summary>
		/// Throws IOException when the device offers no hardware cryptography interface. The key
		/// index and challenges are passed to the device unchanged.
		/// </summary>
		public byte[] CryptoGenerate(byte keyIndex, byte[] clientChallenge, byte[] serverChallenge)
		{
			byte[] response = null;

			if (!rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				CheckConnected();

				IHardwareCryptography crypto = cosmosDevice.QueryInterface<IHardwareCryptography>();
				if (crypto == null)
					throw new System.IO.IOException("Hardware cryptography failed!");

				response = crypto.Generate(keyIndex, clientChallenge, serverChallenge);
			}
			finally
			{
				rwLock.Release();
			}

			return response;
		}

		public bool CryptoCompare(byte keyIndex, byte[] clientChallenge, byte[] serverChallenge, byte[] serverResponse)
		{
			bool result = false;

			if (!rwLock.Wait(LOCK_TIME_OUT))
			{
				throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
			}

			try
			{
				CheckConnected();

				IHardwareCryptography crypto = cosmosDevice.QueryInterface<IHardwareCryptography>();
				if (crypto == null)
					throw new System.IO.IOException("Hardware cryptography failed!");

				result = crypto.Compare(keyIndex, clientChallenge, serverChallenge, serverResponse);
			}
			finally
			{
				rwLock.Release();
			}

			return result;
		}

		/// <summary>
		/// Unlike the firmware events, this one has no default handler, so each raise is guarded by
		/// a null check.
		/// </summary>
		public event EventHandler<DeviceConnection> ConnectionStatusChanged;

		/// <summary>
		/// Takes no lock and does no connection check. It returns false when there is no firmware
		/// upgrade module.
		/// </summary>
		public bool ValidateFirmware(string sPackagePath)
		{
			bool retVal = false;

			if (cosmosDevice.FirmwareUpgrade != null)
			{
				retVal = cosmosDevice.FirmwareUpgrade.ValidateFirmware(sPackagePath);
			}

			return retVal;
		}

		/// <summary>
		/// Holds one semaphore slot for the whole synchronous programming call. Progress and
		/// outcome arrive through the forwarded firmware events.
		/// </summary>
		public bool ProgramFirmware(string sPackagePath)
		{
			bool retVal = false;

			if (cosmosDevice.FirmwareUpgrade != null)
			{
				if (!rwLock.Wait(LOCK_TIME_OUT))
				{
					throw new System.ApplicationException("Failed to acquire lock. An application restart is necessary.");
				}

				try
				{
					CheckConnected();
					retVal = cosmosDevice.FirmwareUpgrade.ProgramFirmware(sPackagePath);
				}
				finally
				{
					rwLock.Release();
				}
			}

			return retVal;
		}
		/// <summary>
		/// This and the two handlers below re-raise the firmware module's events with this object
		/// as sender.
		/// </summary>
		private void FWU_ProgressChanged(object sender, FirmwareProgressEventArgs e)
		{
			ProgressChanged(this, e);
		}

		private void FWU_UploadSucceeded(object sender, EventArgs e)
		{
			UploadSucceeded(this, e);
		}

		private void FWU_UploadFailed(object sender, UpgradeFailedEventArgs e)
		{
			UploadFailed(this, e);
		}

		/// <summary>
		/// Returns a fixed message when the device has no firmware upgrade module. Otherwise it
		/// returns the module's own error text.
		/// </summary>
		public string ErrorMessage()
		{
			string Message = "No Firmware upgrade module available";
			if( cosmosDevice.FirmwareUpgrade != null )
			{
				Message = cosmosDevice.FirmwareUpgrade.ErrorMessage();
			}
			return Message;
		}

		/// <summary>
		/// The result of the query arrives later through the ReportDeviceIntegrity event, not as a
		/// return value.
		/// </summary>
		public void QueryDeviceIntegrity()
		{
			if (cosmosDevice.FirmwareUpgrade != null)
			{
				cosmosDevice.FirmwareUpgrade.QueryDeviceIntegrity();
			}
		}

		public event EventHandler<EventArgs<DeviceIntegrity>> ReportDeviceIntegrity;

		/// <summary>
		/// Unlike the other forwarders, this passes the firmware module's original sender through
		/// rather than this object.
		/// </summary>
		private void FWU_ReportDeviceIntegrity(object sender, EventArgs<DeviceIntegrity> e)
		{
			if (ReportDeviceIntegrity != null)
				ReportDeviceIntegrity(sender, e);
		}
	}
}
