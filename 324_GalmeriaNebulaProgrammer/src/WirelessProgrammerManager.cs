/*
 * Keeps one process-wide manager that watches the Cosmos device manager for arrivals and removals
 * and records each device as a GenericDevice tagged with transport flags. On arrival the device is
 * opened briefly to classify it and read its serial number, then added once per device and type
 * pair; on removal the matching entry is dropped and listeners are told. DetectConnectedDevices
 * turns the records into one cached WirelessProgrammerDevice per serial, and
 * DetectConnectedBLEDevices returns the BLE fitting wrappers built on arrival. The padlock object
 * guards both device collections; padlockInstance guards the singleton, and DisposeInstance takes
 * padlockInstance before padlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Cosmos;
using System.Reflection;


namespace Galmeria.Nebula.Programmer
{
    public sealed class WirelessProgrammerManager
    {
        /// <summary>
        /// Set on the first Instance read and reset to null at the end of DisposeInstance, so a
        /// later read builds a new manager.
        /// </summary>
        private static WirelessProgrammerManager instance = null;

        private static readonly object padlockInstance = new object();

        private static readonly object padlock = new object();

        private List<GenericDevice> genDevices = new List<GenericDevice>();

        /// <summary>
        /// Keyed by serial and filled lazily by DetectConnectedDevices, so repeated calls return
        /// the same wrapper object; mgr_DeviceRemoved does not touch it and only DisposeInstance
        /// clears it.
        /// </summary>
        private Dictionary<int, WirelessProgrammerDevice> alretraDevices = new Dictionary<int, WirelessProgrammerDevice>();

        internal delegate void DeviceChangedDelegate(ICosmosDevice device, int serial);

        internal event DeviceChangedDelegate OnDeviceArrived;

        internal event DeviceChangedDelegate OnDeviceRemoved;

        /// <summary>
        /// With the Conditional attribute, calls to this method and the evaluation of their
        /// arguments are left out of builds that do not define TRACE; TraceActivity and TraceWaiter
        /// below lack the attribute and always run.
        /// </summary>
        [System.Diagnostics.Conditional("TRACE")]
        private static void TraceInfo(string format, params object[] args)
        {
            Galmeria.Cosmos.TraceService.Get("Galmeria.Nebula.Programmer.WirelessProgrammerManager").Information(0, format, args);
        }

        [System.Diagnostics.Conditional("TRACE")]
        private static void TraceWarn(string message)
        {
            Galmeria.Cosmos.TraceService.Get("Galmeria.Nebula.Programmer.WirelessProgrammerManager").Warning(0, message);
        }

        [System.Diagnostics.Conditional("TRACE")]
        private static void TraceError(string message)
        {
            Galmeria.Cosmos.TraceService.Get("Galmeria.Nebula.Programmer.WirelessProgrammerManager").Error(0, message);
        }

        private static Galmeria.Cosmos.TraceActivity TraceActivity(string message)
        {
            return new Galmeria.Cosmos.TraceActivity("Galmeria.Nebula.Programmer.WirelessProgrammerManager", message);
        }

        private static Galmeria.Cosmos.TraceWaiter TraceWaiter(string message)
        {
            return new Galmeria.Cosmos.TraceWaiter("Galmeria.Nebula.Programmer.WirelessProgrammerManager", message);
        }

        public static CosmosDeviceManager DeviceManager => CosmosDeviceManager.Instance;

        public static WirelessProgrammerManager Instance
        {
            get
            {
                // Creation happens under the lock, so concurrent first reads still produce a
                // single manager.
                lock (padlockInstance)
                {
                    using (TraceActivity("WirelessProgrammerManager Instance"))
                    {
                        if (instance == null)
                        {
                            instance = new WirelessProgrammerManager();
                            TraceInfo("Getting new ALRETRA instance");
                        }
                        else
                        {
                            TraceInfo("Retrieving existing ALRETRA instance");
                        }
                        return instance;
                    }
                }
            }
        }

        public IEnumerable<ICosmosDevice> GetDevices(int serial)
        {
            lock (padlock)
            {
                // ToList materialises the query inside the lock, so callers enumerate a
                // snapshot that later arrivals or removals cannot change.
                return (from Dev in genDevices
                        where Dev.Serial == serial
                        select Dev.Device).ToList();
            }
        }

        private WirelessProgrammerManager()
        {
            // The field is assigned only after this constructor returns, so it is null during the
            // first construction; it is non-null only when a manager already exists, and then a
            // second construction throws.
            if (instance != null)
            {
                throw new Exception("Cannot create singleton instance through reflection");
            }
            // Runs the subscribing step, which hooks the arrival and removal handlers before
            // starting detection.
            StartDetecting();
        }

        /// <summary>
        /// Runs the full teardown, including stopping detection and unhooking the handlers.
        /// </summary>
        ~WirelessProgrammerManager()
        {
            DisposeInstance();
        }

        public bool SetDeviceAcceptanceFilter(ushort[] Vid, string CompanyKey, ushort? Product, byte? Brand)
        {
            return CosmosDeviceManager.Instance.SetDeviceAcceptanceFilter(Vid, CompanyKey, Product, Brand);
        }

        /// <summary>
        /// The list s remembers serials already handled in this call, so devices sharing a serial
        /// yield one wrapper: entries with serials 5, 5 and 7 give two wrappers, for 5 and 7. Every
        /// entry is considered whatever its type, including ones whose serial stayed 0.
        /// </summary>
        public IEnumerable<IWirelessProgrammerDevice> DetectConnectedDevices()
        {
            List<int> s = new List<int>();
            List<IWirelessProgrammerDevice> ldevs = new List<IWirelessProgrammerDevice>();
            using (TraceActivity("DetectConnectedDevices"))
            {
                lock (padlock)
                {
                    foreach (GenericDevice dev in genDevices)
                    {
                        if (!s.Contains(dev.Serial))
                        {
                            if (!alretraDevices.ContainsKey(dev.Serial))
                            {
                                WirelessProgrammerDevice nlDev = new WirelessProgrammerDevice(dev.Serial);
                                alretraDevices.Add(dev.Serial, nlDev);
                            }
                            ldevs.Add(alretraDevices[dev.Serial]);
                            s.Add(dev.Serial);
                        }
                    }
                    return ldevs;
                }
            }
        }

        /// <summary>
        /// FittingInterface is set on arrival only for DTBLE entries, so the filter returns only
        /// built wrappers; ToList copies them inside the lock.
        /// </summary>
        public IEnumerable<IBLEFittingDevice> DetectConnectedBLEDevices()
        {
            using (TraceActivity("DetectConnectedBLEDevices"))
            {
                lock (padlock)
                {
                    return (from Dev in genDevices
                            where Dev.Type.HasFlag(GenericDeviceType.DTBLE)
                            select Dev.FittingInterface).Cast<IBLEFittingDevice>().ToList();
                }
            }
        }

        public void GetDllVersion(out Version version)
        {
            // Reports the version of the assembly that contains this manager, not of any device
            // firmware.
            version = Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void StartDetecting()
        {
            CosmosDeviceManager.Instance.DeviceArrived += mgr_DeviceArrived;
            CosmosDeviceManager.Instance.DeviceRemoved += mgr_DeviceRemoved;
            CosmosDeviceManager.Instance.StartDetecting();
        }

        /// <summary>
        /// Opens the device to probe it and closes it in finally, even when probing throws, so it
        /// is left closed. A LeylineProxyDevice gains DTBLE; when Fitting exists and the serial
        /// read succeeds, transport "USB" adds DTUsb and any other adds DTBluetooth. For example, a
        /// proxy whose Fitting reports "USB" ends with type DTBLE|DTUsb, value 5. Exceptions are
        /// swallowed, so a device that fails probing is just not recorded.
        /// </summary>
        private void mgr_DeviceArrived(object sender, EventArgs<ICosmosDevice> e)
        {
            using (TraceActivity("mgr_DeviceArrived"))
            {
                GenericDevice gdevice = new GenericDevice();
                string msg = "";
                bool callReady = false;
                gdevice.Type = GenericDeviceType.DTUnknown;
                gdevice.Device = e.Item;
                try
                {
                    gdevice.Device.Open();
                    if (gdevice.Device is LeylineProxyDevice)
                    {
                        gdevice.Type |= GenericDeviceType.DTBLE;
                    }
                    if (gdevice.Device.Fitting != null)
                    {
                        int serial = 0;
                        if (gdevice.Device.Fitting.GetSerialNumber(out serial))
                        {
                            if (gdevice.Device.Fitting.GetTransportName().Equals("USB"))
                            {
                                gdevice.Type |= GenericDeviceType.DTUsb;
                            }
                            else
                            {
                                gdevice.Type |= GenericDeviceType.DTBluetooth;
                                // Bluetooth devices get their serial updated later by
                                // MyPairingEndEventHandler when pairing ends.
                                gdevice.Device.Bluetooth.OnPairingEnd += MyPairingEndEventHandler;
                            }
                        }
                        // Stays 0 when Fitting is null.
                        gdevice.Serial = serial;
                    }
                    lock (padlock)
                    {
                        // An entry counts as a duplicate only if both the device object and the
                        // computed type match.
                        if (genDevices.FirstOrDefault((GenericDevice Dev) => Dev.Device == gdevice.Device && Dev.Type == gdevice.Type) == null)
                        {
                            if (gdevice.Type.HasFlag(GenericDeviceType.DTBLE))
                            {
                                gdevice.FittingInterface = new BLEFittingDevice(gdevice.Device);
                            }
                            genDevices.Add(gdevice);
                            callReady = true;
                        }
                    }
                    // Raised outside the lock and only for a newly added entry, so a repeat
                    // arrival does not notify twice.
                    if (callReady && OnDeviceArrived != null)
                    {
                        OnDeviceArrived(gdevice.Device, gdevice.Serial);
                    }
                    TraceInfo(msg);
                }
                catch (Exception)
                {
                }
                finally
                {
                    gdevice.Device.Close();
                }
            }
        }

        /// <summary>
        /// Matches on the device object only and removes the first such entry; the event is raised
        /// after the lock is released. Exceptions are swallowed.
        /// </summary>
        private void mgr_DeviceRemoved(object sender, EventArgs<ICosmosDevice> e)
        {
            using (TraceActivity("mgr_DeviceRemoved"))
            {
                try
                {
                    GenericDevice device = null;
                    lock (padlock)
                    {
                        device = genDevices.FirstOrDefault((GenericDevice Dev) => Dev.Device == e.Item);
                        if (device != null)
                        {
                            genDevices.Remove(device);
                        }
                    }
                    if (device != null)
                    {
                        if (device.Type.HasFlag(GenericDeviceType.DTBluetooth))
                        {
                            // Undoes the subscription added on arrival for Bluetooth entries.
                            device.Device.Bluetooth.OnPairingEnd -= MyPairingEndEventHandler;
                        }
                        if (OnDeviceRemoved != null)
                        {
                            OnDeviceRemoved(device.Device, device.Serial);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void DisposeInstance()
        {
            using (TraceActivity("Dispose"))
            {
                lock (padlockInstance)
                {
                    // Detection stops and the handlers are unhooked first, so no arrival or
                    // removal can change the collections during teardown.
                    CosmosDeviceManager.Instance.StopDetecting();
                    CosmosDeviceManager.Instance.DeviceArrived -= mgr_DeviceArrived;
                    CosmosDeviceManager.Instance.DeviceRemoved -= mgr_DeviceRemoved;
                    lock (padlock)
                    {
                        if (alretraDevices != null)
                        {
                            foreach (KeyValuePair<int, WirelessProgrammerDevice> alretraDevice in alretraDevices)
                            {
                                // Each programmer is wrapped in its own try, so a failure on one
                                // does not stop the others being disconnected.
                                try
                                {
                                    alretraDevice.Value.DisconnectHI(Side.LEFT_SIDE);
                                    alretraDevice.Value.DisconnectHI(Side.RIGHT_SIDE);
                                    alretraDevice.Value.Disconnect();
                                }
                                catch (Exception)
                                {
                                }
                            }
                            alretraDevices.Clear();
                        }
                        // The flags are checked one by one, so an entry with several flags gets
                        // each matching shutdown step.
                        foreach (GenericDevice device in genDevices)
                        {
                            try
                            {
                                if (device.Type.HasFlag(GenericDeviceType.DTBLE) && device.Device.IsOpen)
                                {
                                    if (device.Device.BLEMaster != null)
                                    {
                                        bool resetDone = false;
                                        try
                                        {
                                            // Waits at most 3000 ms for the reset before moving on
                                            // to Close.
                                            resetDone = device.FittingInterface.ResetAsync().Wait(3000);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                    device.FittingInterface.Close();
                                }
                                if (device.Type.HasFlag(GenericDeviceType.DTUsb))
                                {
                                    device.Device.Close();
                                }
                                if (device.Type.HasFlag(GenericDeviceType.DTBluetooth))
                                {
                                    device.Device.Bluetooth.Disconnect();
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        genDevices.Clear();
                    }
                    // Cleared last, after the collections are emptied, so the next Instance read
                    // starts a fresh manager with detection restarted.
                    instance = null;
                }
            }
        }

        /// <summary>
        /// Looks for the entry whose device is the sender and whose type equals DTBluetooth
        /// exactly. An entry that also has DTBLE (value 6) does not match. The unsigned serial is
        /// cast to int, so in an unchecked context a value above int.MaxValue becomes negative.
        /// </summary>
        public void MyPairingEndEventHandler(object sender, byte Status, uint Serial, byte[] BdAddr)
        {
            lock (padlock)
            {
                GenericDevice device = genDevices.FirstOrDefault((GenericDevice Dev) => Dev.Device == sender && Dev.Type == GenericDeviceType.DTBluetooth);
                if (device != null)
                {
                    device.Serial = (int)Serial;
                }
                else
                {
                    TraceInfo("Failed to lookup device in MyPairingEndEventHandler");
                }
            }
        }

        /// <summary>
        /// A mutable record shared by the handlers and readers; its fields change only under
        /// padlock, and FittingInterface stays null unless the type has DTBLE.
        /// </summary>
        private class GenericDevice
        {
            public int Serial;
            public GenericDeviceType Type;
            public ICosmosDevice Device;
            public BLEFittingDevice FittingInterface;
        }

        /// <summary>
        /// The values are distinct powers of two, so one device can combine flags; DTUnknown is
        /// zero and means no flag is set.
        /// </summary>
        [Flags]
        private enum GenericDeviceType
        {
            DTUnknown = 0,
            DTUsb = 1,
            DTBluetooth = 2,
            DTBLE = 4
        }
    }
}
