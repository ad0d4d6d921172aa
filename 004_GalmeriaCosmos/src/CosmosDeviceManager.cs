/*
 * Keeps track of Cosmos devices on a Windows machine. Plugin DLLs named "*.CosmosPlugin.dll" in
 * the assembly's folder are loaded through MEF; they supply device filters and the device objects.
 * The interface GUIDs of those filters are enumerated on request, and a hidden message-only
 * window, pumped on a background worker, receives WM_DEVICECHANGE arrivals and removals. A
 * process-wide singleton owns attachedDevices, keyed by normalized device path, and
 * removedDevices, which holds objects kept for reuse when the same device reappears. Arrivals are
 * ignored until SetDeviceAcceptanceFilter defines a filter. StartDetecting then enumerates devices
 * and starts the pump, and changes reach callers through DeviceArrived, DeviceRemoved and
 * DeviceReleased, while peer processes learn of releases through WM_COPYDATA.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System.Globalization;
using static Galmeria.Cosmos.UsbSmartPid;
using System.ComponentModel;

namespace Galmeria.Cosmos
{
        /// <summary>
        /// Singleton reached only through Instance. The private constructor and the reflection
        /// guard keep one live manager per process until DisposeInstance clears it.
        /// </summary>
        public sealed class CosmosDeviceManager
        {
            /// <summary>
            /// Interface class GUIDs published for callers. The manager itself listens to whatever
            /// GUIDs the loaded filters report, not to these fields.
            /// </summary>
            public static readonly Guid GUID_DEVINTERFACE_HID = new Guid("{4D1E55B2-F16F-11CF-88CB-001111000030}");
            public static readonly Guid GUID_DEVINTERFACE_COSMOS = new Guid("{228EAA66-A7D3-492f-A1E6-8C39F4D8ECF4}");
            public static readonly Guid GUID_CSR_DEVICE_INTERFACE = new Guid("{F12D3CF8-B11D-457E-8641-BE2AF2D6D204}");

            /// <summary>
            /// The fixed prefix lets IssueDeviceReleaseNotification find peer managers by a
            /// substring match on the class name. The per-instance GUID suffix keeps each
            /// RegisterClassEx call from colliding with another registration of the same name.
            /// </summary>
            private readonly string windowClassName = "CosmosDeviceManager" + Guid.NewGuid().ToString();
            private readonly string windowTitle = "CosmosDeviceManager invisible window";
            private static CosmosDeviceManager instance = null;
            private static readonly object padlockInstance = new object();
            /// <summary>
            /// Set by MessagePump once the window and device notifications are registered.
            /// StartDetecting blocks on it, so windowHandle is valid when StartDetecting returns.
            /// </summary>
            private AutoResetEvent messageLoopRunning = new AutoResetEvent(false);
            /// <summary>
            /// Set when the worker's RunWorkerCompleted fires. DisposeInstance waits on it after
            /// posting WM_QUIT.
            /// </summary>
            private AutoResetEvent messageLoopStopped = new AutoResetEvent(false);
            /// <summary>
            /// Acceptance criteria handed to every IDeviceFilter.Match call. filterDefined stays
            /// false until SetDeviceAcceptanceFilter succeeds.
            /// </summary>
            public struct filterDef
            {
                 public ushort[] filterVendor;
                 public eCompany filterCompany;
                 public ushort? filterProduct;
                 public byte? filterBrand;
                 public bool filterDefined;
            }
            /// <summary>
            /// Starts undefined, so OnDeviceArrived drops every arrival until a filter has been
            /// set.
            /// </summary>
            private filterDef deviceAcceptanceFilter = new filterDef
            {
                filterDefined = false,
            };
            /// <summary>
            /// filterDef is a struct, so callers get a copy of it, but the filterVendor array
            /// inside the copy is the same array object.
            /// </summary>
            public filterDef GetActiveFilter() => deviceAcceptanceFilter;
            /// <summary>
            /// With ConditionalAttribute, calls and their argument evaluation are removed entirely
            /// when the TRACE symbol is not defined at the call site.
            /// </summary>
            [Conditional("TRACE")]
            private static void TraceInfo(string format, params object[] args)
            {
                var ts = TraceService.Get("Galmeria.Cosmos.CosmosDeviceManager");
                ts.Information(0, format, args);
            }
            [Conditional("TRACE")]
            private static void TraceWarn(string message)
            {
                var ts = TraceService.Get("Galmeria.Cosmos.CosmosDeviceManager");
                ts.Warning(0, message);
            }
            /// <summary>
            /// Not conditional; callers wrap work in a using block so the activity spans exactly
            /// that scope.
            /// </summary>
            private static TraceActivity TraceActivity(string message)
            {
                return new TraceActivity("Galmeria.Cosmos.CosmosDeviceManager", message);
            }
            private static TraceWaiter TraceWaiter(string message)
            {
                return new TraceWaiter("Galmeria.Cosmos.CosmosDeviceManager", message);
            }
        /// <summary>
        /// Every access takes the lock, so creation is serialized. The first access builds the
        /// manager, and later accesses return the same object until DisposeInstance sets instance
        /// back to null.
        /// </summary>
        public static CosmosDeviceManager Instance
            {
                get
                {
                    lock (padlockInstance)
                    {
                        if (instance == null)
                        {
                            using (TraceActivity("Instance"))
                            {
                                Assembly entryAsm = typeof(CosmosDeviceManager).Assembly;
                                // entryAsm holds the assembly that declares this class, not the
                                // process entry assembly. Loading this library from the GAC
                                // therefore makes Instance throw before any manager exists.
                                if (GacUtil.IsAssemblyInGAC(entryAsm.FullName))
                                    throw new Exception("Cosmos API is restricted from running from the Global Assembly Cache");
                                instance = new CosmosDeviceManager();
                            }
                        }
                    }
                    return instance;
                }
            }

            nint windowHandle = IntPtr.Zero;
            nint deviceNotificationHandle = IntPtr.Zero;
            const ushort SmartPID1 = 0x1000;
            const uint WM_QUIT = 0x0012;
            /// <summary>
            /// During a normal call from Instance, instance is still null here, so only a second
            /// construction (for example through reflection) trips the guard below.
            /// </summary>
            private CosmosDeviceManager()
            {
                if (instance != null)
                    throw new Exception("Cannot create singleton instance through reflection");
                attachedDevices = new Dictionary<string, ICosmosDevice>();
                removedDevices = new List<ICosmosDevice>();
                // Plugins are looked up next to this assembly's file, and only files matching the
                // pattern are taken into the catalog.
                string entryDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                catalog = new DirectoryCatalog(entryDir, "*.CosmosPlugin.dll");
            }
            /// <summary>
            /// Runs on the finalizer thread if no explicit teardown has happened.
            /// </summary>
            ~CosmosDeviceManager()
            {
                DisposeInstance();
            }
            /// <summary>
            /// Teardown order matters. Arrival events are gated off first. WM_QUIT is posted so
            /// MessagePump leaves its loop and destroys the window, and the code waits for the
            /// worker to finish. Only then are the events disposed, each attached device closed and
            /// disposed, the collections dropped, and the singleton cleared so the next Instance
            /// call builds a fresh manager.
            /// </summary>
            private void DisposeInstance()
            {
                using (TraceActivity("Dispose"))
                {
                    StopDetecting();
                    if (messagePumpWorker != null)
                    {
                        // PostMessage queues WM_QUIT on the thread that owns the window, which
                        // makes GetMessage in MessagePump return 0 and end the loop.
                        Win32Helper.PostMessage(windowHandle, WM_QUIT, IntPtr.Zero, IntPtr.Zero);
                        // The wait is bounded at 5000 ms, so teardown continues even if the pump
                        // never signals completion.
                        messageLoopStopped.WaitOne(5000);
                        messagePumpWorker.Dispose();
                    }
                    messageLoopRunning?.Dispose();
                    messageLoopRunning = null;
                    if (messageLoopStopped != null)
                    {
                        messageLoopStopped.Dispose();
                        messageLoopStopped = null;
                    }
                    messagePumpWorker = null;
                    lock (removedDevices)
                    {
                        removedDevices = null;
                    }
                    lock (attachedDevices)
                    {
                        foreach (KeyValuePair<string, ICosmosDevice> dev in attachedDevices)
                        {
                            dev.Value.Close();
                            dev.Value.Dispose();
                        }
                        attachedDevices = null;
                    }
                    catalog?.Dispose();
                }
                instance = null;
            }

            /// <summary>
            /// Composes the plugin filters once and caches them. It also derives deviceInterfaces
            /// as the distinct GUIDs they declare: filters reporting A, A and B yield {A, B}.
            /// deviceInterfaces is a deferred LINQ query, so it is re-evaluated over deviceFilters
            /// each time it is enumerated.
            /// </summary>
            private IEnumerable<IDeviceFilter> GetDeviceFilters()
            {
                if (deviceFilters == null)
                {
                    try
                    {
                        var container = new CompositionContainer(catalog);
                        deviceFilters = container.GetExportedValues<IDeviceFilter>();
                        if (deviceFilters != null)
                        {
                            this.deviceInterfaces = deviceFilters.Select((IDeviceFilter d) => d.DeviceInterfaceGuid).Distinct();
                        }
                        else
                        {
                            // Fallback so later code can enumerate the filters without a null
                            // check.
                            deviceFilters = new IDeviceFilter[] { };
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                return deviceFilters;
            }

            /// <summary>
            /// Release all Cosmos devices and stop automatic device detection
            /// </summary>
            public void StopDetecting()
            {
                // Only clears the flag that gates DeviceArrived. The message pump keeps running,
                // and removals and filter changes still raise DeviceRemoved.
                allowEventNotifications = false;
            }

            /// <summary>
            /// Start device detection by automatically detecting PnP arrive/remove events
            /// </summary>
            public void StartDetecting()
            {
                // The flag is raised before enumerating so the arrivals found by
                // GetAttachedDevices can raise DeviceArrived. That call also loads the filters and
                // fills deviceInterfaces, which MessagePump iterates next.
                allowEventNotifications = true;
                GetAttachedDevices();
                // The worker is created once. Later calls only re-enumerate devices.
                if (messagePumpWorker == null)
                {
                    messagePumpWorker = new BackgroundWorker();
                    messagePumpWorker.WorkerSupportsCancellation = true;
                    messagePumpWorker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) =>
                    {
                        messageLoopStopped.Set();
                    };
                    messagePumpWorker.DoWork += (object _, DoWorkEventArgs e) =>
                    {
                        MessagePump();
                    };
                    messagePumpWorker.RunWorkerAsync();
                    // Blocks until MessagePump has created its window and registered for
                    // notifications.
                    messageLoopRunning.WaitOne();
                }
            }

            private BackgroundWorker messagePumpWorker;

            /// <summary>
            /// Carried in wParam of WM_COPYDATA so WindowProcedure can tell release notices from
            /// other copy-data messages.
            /// </summary>
            const Int32 WM_APP_COSMOS_DEV_REL_ID = 0xba50;  // Window message identifier for device release notification

            /// <summary>
            /// Enumerate attached Cosmos devices that match the currently set filter
            /// </summary>
            /// <returns></returns>
            public IEnumerable<ICosmosDevice> GetAttachedDevices()
            {
                // A full reset happens only when the pump is not running. Current devices move to
                // removedDevices, so re-enumeration reuses them through Reconnected instead of
                // composing new objects. While the pump runs, entries stay attached and
                // OnDeviceArrived matches them as already attached.
                if ((messagePumpWorker == null) || !messagePumpWorker.IsBusy)
                {
                   lock (attachedDevices)
                    {
                        foreach (KeyValuePair<string, ICosmosDevice> dev in attachedDevices)
                        {
                            lock (removedDevices)
                            {
                                if (!removedDevices.Contains(dev.Value))
                                    removedDevices.Add(dev.Value);  // Will dispose these later
                            }
                        }
                        attachedDevices.Clear();
                    }
               }
                // Ensures the filters and deviceInterfaces are loaded before enumeration.
                GetDeviceFilters();
                if (deviceInterfaces != null)
                {
                    foreach (Guid device_interface in deviceInterfaces)
                    {
                        // Get a list of all device paths on the system currently connected that belong to the specified device interface class GUID.
                        string[] deviceList = DeviceEnumerator.GetDevicesByInterface(device_interface);
                        foreach (string deviceFound in deviceList)
                        {
                            // notifyAttached is true, so devices that are already attached raise
                            // DeviceArrived again during an enumeration.
                            OnDeviceArrived(deviceFound, device_interface, true);
                        }
                    }
                }
                // Dictionary.Values is a live view of the dictionary, not a snapshot, so later
                // arrivals and removals show through it.
                return attachedDevices.Values;
            }

            /// <summary>
            /// Notify any other open instances of the CosmosAPI that the device has been released by this instance
            /// </summary>
            /// <param name="deviceInterface">Interface Guid of the released device</param>
            /// <param name="devPath">The device path of the released device</param>
            internal void IssueDeviceReleaseNotification(Guid deviceInterface, string devPath)
            {
                // Only an instance whose pump window exists broadcasts. The work runs on the
                // thread pool so the caller is not held up by a synchronous SendMessage to each
                // peer.
                if (windowHandle != IntPtr.Zero)
                {
                    Task.Run(() =>
                    {
                        // Find the window handle of any other instances of this application
                        string className;
                        // Receives each window's class name; its capacity of 1000 characters is
                        // passed as the buffer length.
                        StringBuilder sb = new StringBuilder(1000);
                        DevRelMsg dr = new DevRelMsg() { devInterface = deviceInterface, path = devPath };
                        // Sequential Unicode layout: a 16-byte Guid plus 256 UTF-16 characters
                        // gives 528 bytes, the size copied to each peer.
                        int ss = Marshal.SizeOf(dr);
                        var dataPointer = Marshal.AllocHGlobal(ss);
                        try
                        {
                            Marshal.StructureToPtr(dr, dataPointer, true);
                            Win32Helper.COPYDATASTRUCT cdata;
                            // dwData is left at zero because the message kind travels in wParam
                            // instead.
                            cdata.dwData = IntPtr.Zero;
                            cdata.cbData = ss;
                            cdata.lpData = dataPointer;

                            IntPtr c = IntPtr.Zero;
                            // FindWindowEx with the HWND_MESSAGE parent walks only message-only
                            // windows, each call resuming after the previous handle. The loop ends
                            // when it returns zero. Matching peers, which excludes this instance's
                            // own window, get a synchronous WM_COPYDATA, and Windows copies the
                            // buffer into the receiving process.
                            do
                            {
                                c = Win32Helper.FindWindowEx(Win32Helper.HWND_MESSAGE, c, null, null);
                                try
                                {
                                    Win32Helper.GetClassName(c, sb, sb.Capacity);
                                    className = sb.ToString();
                                    if (className.Contains("CosmosDeviceManager") && c != windowHandle)
                                        Win32Helper.SendMessage(c, Win32Helper.WM_COPYDATA, (IntPtr)WM_APP_COSMOS_DEV_REL_ID, ref cdata);
                                }
                                catch
                                {
                                }
                            } while (c != IntPtr.Zero);
                        }
                        catch
                        {
                        }
                        // SendMessage does not return until the receiver has handled the message,
                        // so the buffer is no longer needed once the loop ends.
                        Marshal.FreeHGlobal(dataPointer);
                    });
                }
            }

            /// <summary>
            /// Raised from OnDeviceArrived. That runs on a thread-pool task for PnP arrivals, and
            /// on the caller's thread during GetAttachedDevices or SetDeviceAcceptanceFilter.
            /// </summary>
            public event EventHandler<EventArgs<ICosmosDevice>> DeviceArrived;
            public event EventHandler<EventArgs<ICosmosDevice>> DeviceRemoved;
            /// <summary>
            /// Raised while the attachedDevices lock is held, and only for a path that is currently
            /// attached.
            /// </summary>
            public event EventHandler<EventArgs<ICosmosDevice>> DeviceReleased;

            /// <summary>
            /// The path is used exactly as the peer sent it, without the normalization applied on
            /// arrival. A path not found in attachedDevices is ignored.
            /// </summary>
            private void OnDeviceReleased(string devicePath, Guid interfaceClass)
            {
                lock (attachedDevices)
                {
                    if (attachedDevices.TryGetValue(devicePath, out ICosmosDevice d))
                    {
                        DeviceReleased?.Invoke(this, new EventArgs<ICosmosDevice>(d));
                    }
                }
            }

            /// <summary>
            /// Returns true without change when company, brand and product equal the stored values
            /// and every Vid is already in the stored vendor list. For example, stored {0x1234,
            /// 0x5678} with a call passing {0x1234} changes nothing. Otherwise the filter is
            /// replaced, every attached device is reported removed, both lists are cleared, and
            /// devices are re-enumerated if the pump window exists. An unknown CompanyKey makes
            /// First throw; the catch swallows it and the method returns false.
            /// </summary>
            public bool SetDeviceAcceptanceFilter(ushort[] Vid, string CompanyKey, ushort? Product, byte? Brand)
            {
                var result = false;
                try
                {
                    var companyDetails = CompanyKeys.First((sKey d) => d.key.Equals(CompanyKey));
                    if (deviceAcceptanceFilter.filterCompany == companyDetails.companyID)
                    {
                        // Lifted equality on int?: null equals null, while null compared with any
                        // value is unequal, so moving between "any brand" and a specific brand
                        // counts as a change.
                        int? oldBrand = deviceAcceptanceFilter.filterBrand;
                        int? newBrand = Brand;
                        if (oldBrand == newBrand)
                        {
                            int? oldProduct = deviceAcceptanceFilter.filterProduct;
                            int? newProduct = Product;
                            if (oldProduct == newProduct)
                            {
                                bool missingVid = false;
                                // An empty Vid array leaves missingVid false, so it counts as
                                // already covered.
                                for (int i = 0; i < Vid.Length; i++)
                                {
                                    if ((deviceAcceptanceFilter.filterVendor == null) || !deviceAcceptanceFilter.filterVendor.Contains(Vid[i]))
                                    {
                                        missingVid = true;
                                        break;
                                    }
                                }
                                if (!missingVid)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    // The new vendor list replaces the old one; it is not merged with it.
                    deviceAcceptanceFilter.filterVendor = Vid;
                    deviceAcceptanceFilter.filterCompany = companyDetails.companyID;
                    deviceAcceptanceFilter.filterBrand = Brand;
                    deviceAcceptanceFilter.filterProduct = Product;
                    deviceAcceptanceFilter.filterDefined = true;
                    // Current devices may fail the new filter, so all are reported removed and
                    // dropped. Clearing removedDevices means none are reused, and OnDeviceArrived
                    // composes fresh objects.
                    lock (attachedDevices)
                    {
                        foreach (KeyValuePair<string, ICosmosDevice> dev in attachedDevices)
                        {
                            DeviceRemoved?.Invoke(this, new EventArgs<ICosmosDevice>(dev.Value));
                        }
                        attachedDevices.Clear();
                    }
                    lock (removedDevices)
                    {
                        removedDevices.Clear();
                    }
                    // windowHandle is non-zero only while MessagePump runs. Before StartDetecting,
                    // the filter is only stored.
                    if (windowHandle != IntPtr.Zero)
                    {
                        // Only perform device detection if the message pump window has been created
                        try
                        {
                            GetAttachedDevices();
                        }
                        catch (FileLoadException e)
                        {
                            // Propogate exceptions triggered by the catalog referencing a plugin DLL that has an incorrect version of .NET compiled
                            throw e;
                        }
                        catch (Exception)
                        {
                            // Ignore enumeration errors as it may just be because there is no plugins configured yet
                        }
                    }
                    // Reached only when the new filter was stored; enumeration failures other than
                    // FileLoadException do not change this result.
                    result = true;
                }
                catch (FileLoadException e)
                {
                    // Propogate exceptions triggered by the catalog referencing a plugin DLL that has an incorrect version of .NET compiled
                    throw e;
                }
                catch (Exception)
                {
                }
                return result;
            }

            /// <summary>
            /// Resolves an arriving path in three steps: an attached device that claims it through
            /// Reconnected, then a removed device that claims it, then a new object composed for
            /// the first filter matching the path, acceptance filter and interface GUID.
            /// notifyAttached decides whether an already-attached device raises DeviceArrived
            /// again: true from enumeration, false from PnP messages. virtualDevice is exported to
            /// the composed device.
            /// </summary>
            private void OnDeviceArrived(string devicePath, Guid interfaceClass, bool notifyAttached, bool virtualDevice = false)
            {
                if (!deviceAcceptanceFilter.filterDefined) return;  // the use of [CosmosDiscover("stub")] can result in unexpected filters being applied so ignore device arrival until the filter is set.
                // Make sure we're not taking our UTF-32 path
                devicePath = String.Join("", devicePath.Normalize(NormalizationForm.FormD).Where(c => char.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)).Replace("ı", "i");
                using (TraceActivity("OnDeviceArrived - device path = " + devicePath))
                {
                    KeyValuePair<string, ICosmosDevice> attachedDevice;

                    lock (attachedDevices)
                    {
                        // FirstOrDefault on KeyValuePair yields a default pair whose Value is null
                        // when nothing matches, hence the null test below. Devices that do not
                        // implement ICosmosDeviceConnection never match.
                        attachedDevice = attachedDevices.FirstOrDefault((KeyValuePair<string, ICosmosDevice> d) => d.Value is ICosmosDeviceConnection && (d.Value as ICosmosDeviceConnection).Reconnected(devicePath, interfaceClass));
                    }
                    if (attachedDevice.Value == null)
                    {
                        // Device'handle was not available in the attached device list
                        // Search for check if device was releaved by this instance of the Cosmos API
                        ICosmosDevice cosmosDevice;
                        lock (removedDevices)
                        {
                            cosmosDevice = removedDevices.FirstOrDefault((ICosmosDevice d) => d is ICosmosDeviceConnection && (d as ICosmosDeviceConnection).Reconnected(devicePath, interfaceClass));
                        }

                        if (cosmosDevice == null)
                        {
                            //else, Device isn't in the removed Cosmos device list, so we have a totally new device
                            if (deviceFilters == null)
                            {
                                Console.WriteLine("No devices filters have been set");
                                throw new ArgumentNullException("No devices filters have been set");
                            }
                            // find the appropriate device type to handle this class name
                            IDeviceFilter filter = deviceFilters.FirstOrDefault((IDeviceFilter d) => d.Match(devicePath, deviceAcceptanceFilter) && d.DeviceInterfaceGuid == interfaceClass);
                            if (filter != null)
                            {
                                try
                                {
                                    // A new container per device, so the DeviceInterface,
                                    // DevicePath and VirtualDevice values it exports belong to
                                    // this device alone; the plugin imports them by those contract
                                    // names.
                                    var container = new CompositionContainer(catalog);
                                    AttributedModelServices.ComposeExportedValue(container, "DeviceInterface", interfaceClass);
                                    AttributedModelServices.ComposeExportedValue(container, "DevicePath", devicePath);
                                    AttributedModelServices.ComposeExportedValue(container, "VirtualDevice", virtualDevice); // Enumerate supported HID commands if not a virtual device as virtual devices were defined by HID Commands
                                    cosmosDevice = container.GetExportedValue<ICosmosDevice>(filter.Contract);
                                    // The device's own plugin assembly must not come from the GAC.
                                    // The resulting GacException is rethrown by the catch below.
                                    if (GacUtil.IsAssemblyInGAC(cosmosDevice.GetType().Assembly.FullName))
                                        throw new GacException("Cosmos API does not accept device files from the Global Assembly Cache");
                                    lock (attachedDevices)
                                    {
                                        // attachedDevices is null after DisposeInstance. If the
                                        // path is already present, the new object is not stored
                                        // but is still passed to DeviceArrived below.
                                        if ((attachedDevices != null) && !attachedDevices.TryGetValue(devicePath, out ICosmosDevice d))
                                            attachedDevices.Add(devicePath, cosmosDevice);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Other failures are written to the console and swallowed; if
                                    // composition failed, cosmosDevice stays null and no event is
                                    // raised.
                                    Console.WriteLine(e.Message);
                                    if (e is GacException)
                                        throw;
                                    else if (e is ObjectDisposedException)
                                        throw;
                                }
                            }
                        }
                        else
                        {
                            //else, device is in the removed Cosmos device list, so re-add it to the attached device list.
                            IDeviceFilter filter = deviceFilters.FirstOrDefault((IDeviceFilter d) => d.Match(devicePath, deviceAcceptanceFilter) && d.DeviceInterfaceGuid == interfaceClass);
                            // A device being reused must still pass the current filter. If no
                            // filter accepts it, it stays in removedDevices and no event is
                            // raised.
                            if (filter != null)
                            {
                                lock (removedDevices)
                                {
                                    removedDevices.Remove(cosmosDevice);
                                }
                                lock (attachedDevices)
                                {
                                    // Removing the path first keeps Add from throwing when a stale
                                    // entry holds the same key.
                                    attachedDevices.Remove(devicePath);
                                    attachedDevices.Add(devicePath, cosmosDevice);
                                }
                            }
                            else
                                cosmosDevice = null;
                        }

                        // Raised outside both locks and only while detection is enabled.
                        if (allowEventNotifications && (cosmosDevice != null) && (DeviceArrived != null))
                        {
                            TraceInfo("Cosmos device arrived event. DevicePath = " + devicePath);
                            DeviceArrived(this, new EventArgs<ICosmosDevice>(cosmosDevice));
                        }
                    }
                    else
                    {
                        // Device re-connected without leaving the manager's attached device list
                        if (devicePath != attachedDevice.Key)
                        {
                            // Windows has issued a new path for the device
                            lock (attachedDevices)
                            {
                                attachedDevices.Remove(attachedDevice.Key);
                                attachedDevices.Add(devicePath, attachedDevice.Value);
                            }
                        }
                        // PnP arrivals pass notifyAttached false, so a device that never left the
                        // dictionary raises no event from them.
                        if (allowEventNotifications && notifyAttached && (DeviceArrived != null))
                        {
                            TraceInfo("Cosmos device arrived event. DevicePath = " + devicePath);
                            DeviceArrived(this, new EventArgs<ICosmosDevice>(attachedDevice.Value));
                        }
                    }
                }
            }

            /// <summary>
            /// Only known devices implementing ICosmosDeviceConnection whose ReconnectExpected is
            /// false are moved to removedDevices. One expecting a reconnect stays attached, so the
            /// next arrival matches it through Reconnected. Unknown paths are ignored.
            /// </summary>
            private void OnDeviceRemoved(string devicePath, Guid interfaceClass)
            {
                // Make sure we're not taking our UTF-32 path
                devicePath = String.Join("", devicePath.Normalize(NormalizationForm.FormD).Where(c => char.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)).Replace("ı", "i");
                using (TraceActivity("OnDeviceRemoved"))
                {
                    ICosmosDevice cosmosDevice = null;
                    bool deviceEnumerated;
                    lock (attachedDevices)
                    {
                        deviceEnumerated = attachedDevices.TryGetValue(devicePath, out cosmosDevice);
                    }
                    if (deviceEnumerated && (cosmosDevice is ICosmosDeviceConnection) && !(cosmosDevice as ICosmosDeviceConnection).ReconnectExpected())
                    {
                        TraceInfo("Cosmos device removed event. DevicePath = " + devicePath);
                        lock (attachedDevices)
                        {
                            attachedDevices.Remove(devicePath);
                        }
                        lock (removedDevices)
                        {
                            // Kept rather than disposed, so if the device comes back
                            // OnDeviceArrived reuses this object.
                            removedDevices.Add(cosmosDevice);
                        }
                        // Send the device removed notification
                        DeviceRemoved?.Invoke(this, new EventArgs<ICosmosDevice>(cosmosDevice));
                    }
                }
            }

            /// <summary>
            /// Runs on the worker thread. A window's messages are queued to the thread that created
            /// it, so creation and the loop must share this thread. GetMessage returns 0 for
            /// WM_QUIT and -1 on error, and the "&gt; 0" test ends the loop on both. The finally
            /// block zeroes windowHandle, the value other methods use to tell whether the pump is
            /// running.
            /// </summary>
            private void MessagePump()
            {
                short classAtom = RegisterWindowClass();
                windowHandle = CreateInvisibleWindow(windowClassName);
                List<nint> notificationHandles = new List<IntPtr>();
                try
                {
                    // One registration per distinct interface GUID reported by the loaded filters.
                    foreach (Guid gdi in deviceInterfaces)
                        notificationHandles.Add(RegisterNotification(windowHandle, gdi));
                    messageLoopRunning.Set();
                    while (Win32Helper.GetMessage(out Win32Helper.MSG nextMessage, IntPtr.Zero, 0, 0) > 0)
                    {
                        Win32Helper.TranslateMessage(ref nextMessage);
                        Win32Helper.DispatchMessage(ref nextMessage);
                    }
                    foreach (IntPtr notificationHandle in notificationHandles)
                        Win32Helper.UnregisterDeviceNotification(notificationHandle);
                }
                finally
                {
                    Win32Helper.DestroyWindow(windowHandle);
                    // UnregisterClass accepts a class atom in the low word of the name pointer.
                    // Atoms from RegisterClassEx lie at 0xC000 or above and are negative as a
                    // short, so the mask stops sign extension: -16384 becomes 49152 (0xC000).
                    Win32Helper.UnregisterClass(new IntPtr(classAtom & 0xffff), IntPtr.Zero);
                    windowHandle = IntPtr.Zero;
                }
            }
            /// <summary>
            /// Held in a field so the garbage collector cannot reclaim the delegate while native
            /// code still holds the function pointer registered with the class.
            /// </summary>
            private Win32Helper.WndProc wndProcDelegate;
            private short RegisterWindowClass()
            {
                if (wndProcDelegate == null)
                {
                    wndProcDelegate = WindowProcedure;
                }
                var wndclass = new Win32Helper.WNDCLASSEX();
                wndclass.cbSize = (uint)Marshal.SizeOf(wndclass);

                wndclass.lpfnWndProc = wndProcDelegate;
                wndclass.lpszClassName = windowClassName;
                // RegisterClassEx returns 0 on failure, which is turned into an exception.
                short atomClass = Win32Helper.RegisterClassEx(ref wndclass);
                if (atomClass == 0)
                {
                    throw new InvalidOperationException("Failed to register window class for listening to device events");
                }

                return atomClass;
            }

            /// <summary>
            /// A parent of HWND_MESSAGE makes a message-only window. It is never shown, so the
            /// style and size have no visible effect, yet FindWindowEx with HWND_MESSAGE can still
            /// locate it.
            /// </summary>
            private IntPtr CreateInvisibleWindow(string className)
            {
                // For message only window, specify HWND_MESSAGE instead of IntPtr.Zero 
                IntPtr hwnd = Win32Helper.CreateWindowEx(
                    Win32Helper.WindowStylesEx.WS_EX_CLIENTEDGE, className, windowTitle, Win32Helper.WindowStyles.WS_TILEDWINDOW,
                    0, 0, 240, 120, Win32Helper.HWND_MESSAGE, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);

                if (hwnd == IntPtr.Zero)
                {
                    throw new InvalidOperationException("Failed to create window for listening to device events");
                }
                var cfs = new Win32Helper.CHANGEFILTERSTRUCT();
                // Lets WM_COPYDATA through User Interface Privilege Isolation, so peers running at
                // a lower integrity level can still deliver release notices.
                Win32Helper.ChangeWindowMessageFilterEx(hwnd, Win32Helper.WM_COPYDATA, Win32Helper.ChangeWindowMessageFilterExAction.Allow, ref cfs);

                return hwnd;
            }

            /// <summary>
            /// DefWindowProc runs first for every message and its result is returned unless a
            /// release notice replaces it. Device work is moved to thread-pool tasks with swallowed
            /// exceptions, so the pump is never blocked or brought down by a handler.
            /// </summary>
            private IntPtr WindowProcedure(IntPtr hWnd, UInt32 msg, IntPtr wParam, IntPtr lParam)
            {
                IntPtr RetValue = Win32Helper.DefWindowProc(hWnd, msg, wParam, lParam);

                // is this a device event notification message?
                if (msg == Win32Helper.WM_DEVICECHANGE)
                {
                    // check what kind of device event this is
                    switch (wParam.ToInt32())
                    {
                        case Win32Helper.DBT_DEVICEARRIVAL:
                            // The common header is read first so the larger interface structure is
                            // only read when the broadcast really is a device-interface one.
                            Win32Helper.DEV_BROADCAST_HDR bdh = (Win32Helper.DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(Win32Helper.DEV_BROADCAST_HDR));

                            //check the device type (we only care about device interfaces)
                            if(bdh.dbch_DeviceType == Win32Helper.DBT_DEVTYP_DEVICEINTERFACE)
                            {
                                // Continue the check...
                                Win32Helper.DEV_BROADCAST_DEVICEINTERFACE DBI;
                                //marshall the data into the right structure format
                                DBI = (Win32Helper.DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(Win32Helper.DEV_BROADCAST_DEVICEINTERFACE));

                                //Make sure we're not taking our UTF-32 path
                                string DevicePath = DBI.dbcc_name.ToLower();

                                // Get the device information
                                Task.Run(() =>
                                {
                                    // The path and GUID were copied out of lParam before this task
                                    // starts, because the broadcast buffer is valid only during
                                    // the message call.
                                    try
                                    {
                                        OnDeviceArrived(DevicePath, DBI.dbcc_classguid, false);
                                    }
                                    catch
                                    {
                                    }
                                });
                            }
                            break;

                        // Removal follows the same steps as arrival: check the header type, copy
                        // the path and GUID out, then hand them to OnDeviceRemoved on the thread
                        // pool.
                        case Win32Helper.DBT_DEVICEREMOVECOMPLETE:
                            // if we are removing a device
                            Win32Helper.DEV_BROADCAST_HDR bdh2 = (Win32Helper.DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(Win32Helper.DEV_BROADCAST_HDR));
                            if (bdh2.dbch_DeviceType == Win32Helper.DBT_DEVTYP_DEVICEINTERFACE)
                            {
                                Win32Helper.DEV_BROADCAST_DEVICEINTERFACE DBI;
                                //marshall the data into the right structure format
                                DBI = (Win32Helper.DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(Win32Helper.DEV_BROADCAST_DEVICEINTERFACE));

                                //Make sure we're not taking our UTF-32 path
                                string DevicePath = DBI.dbcc_name.ToLower();

                                // Get the device information
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        OnDeviceRemoved(DevicePath, DBI.dbcc_classguid);
                                    }
                                    catch
                                    {
                                    }
                                });
                            }
                            break;
                    }
                }
                else if((msg == Win32Helper.WM_COPYDATA))
                {
                    try
                    {
                        // Copy-data messages with any other wParam fall through and return
                        // DefWindowProc's result.
                        if (wParam.ToInt32() == WM_APP_COSMOS_DEV_REL_ID)
                        {
                            Win32Helper.COPYDATASTRUCT cdata = (Win32Helper.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32Helper.COPYDATASTRUCT));
                            // A buffer shorter than the message is not a release notification.
                            if (cdata.cbData < Marshal.SizeOf(typeof(DevRelMsg)))
                                return RetValue;
                            // Copied out immediately, because lpData is valid only during the
                            // sender's SendMessage. The path holds at most 255 characters plus
                            // terminator in the 256-character field.
                            var drm = (DevRelMsg)Marshal.PtrToStructure(cdata.lpData, typeof(DevRelMsg));
                            Task.Run(() =>
                            {
                                try
                                {
                                    OnDeviceReleased(drm.path, drm.devInterface);
                                }
                                catch
                                {
                                }
                            });
                            // Replaces the DefWindowProc result for messages handled as release
                            // notices.
                            RetValue = IntPtr.Zero;
                        }
                    }
                    catch
                    {
                    }
                }
                return RetValue;
            }

            /// <summary>
            /// Builds a DEV_BROADCAST_DEVICEINTERFACE filter for one class GUID and registers the
            /// window with DEVICE_NOTIFY_WINDOW_HANDLE, so matching arrivals and removals reach
            /// WindowProcedure as WM_DEVICECHANGE. The returned handle is what MessagePump later
            /// passes to UnregisterDeviceNotification. A zero handle becomes an exception.
            /// </summary>
            private static nint RegisterNotification(nint windowHandle, Guid deviceInterface)
            {
                Win32Helper.DEV_BROADCAST_DEVICEINTERFACE DevBroadcastDeviceInterface = new Win32Helper.DEV_BROADCAST_DEVICEINTERFACE();

                // dbcc_size must hold the marshalled size of the structure for the call to accept
                // it.
                int DevBroadcastDeviceInterfaceSize = Marshal.SizeOf(DevBroadcastDeviceInterface);



                // if we are registering to receive notifications if a device of this interface changes
                DevBroadcastDeviceInterface.dbcc_size = DevBroadcastDeviceInterfaceSize;
                DevBroadcastDeviceInterface.dbcc_devicetype = Win32Helper.DBT_DEVTYP_DEVICEINTERFACE;
                DevBroadcastDeviceInterface.dbcc_reserved = 0;
                DevBroadcastDeviceInterface.dbcc_classguid = deviceInterface;
                DevBroadcastDeviceInterface.dbcc_name = "";

                // marshall the data
                IntPtr DevBroadcastDeviceInterfaceBuffer = Marshal.AllocHGlobal(DevBroadcastDeviceInterfaceSize);
                Marshal.StructureToPtr(DevBroadcastDeviceInterface, DevBroadcastDeviceInterfaceBuffer, true);

                IntPtr deviceNotificationHandle = Win32Helper.RegisterDeviceNotification(windowHandle, DevBroadcastDeviceInterfaceBuffer,
                    Win32Helper.DEVICE_NOTIFY_WINDOW_HANDLE);
                if (deviceNotificationHandle == IntPtr.Zero)
                {
                    throw new InvalidOperationException("Failed to register for device interface notification events");
                }
                return deviceNotificationHandle;
            }

            /// <summary>
            /// Fixed-size, sequential layout, so the struct can be flattened into the WM_COPYDATA
            /// buffer by IssueDeviceReleaseNotification and read back by WindowProcedure in another
            /// process with the same layout.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            struct DevRelMsg
            {
                public System.Guid devInterface;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
                public string path;
            }

            /// <summary>
            /// Keys are normalized device paths; values are the live device objects handed to event
            /// handlers.
            /// </summary>
            private Dictionary<string, ICosmosDevice> attachedDevices;
            /// <summary>
            /// Devices that left or were displaced by a re-enumeration, kept so Reconnected can
            /// match them when they return.
            /// </summary>
            private List<ICosmosDevice> removedDevices;
        private DirectoryCatalog catalog;
        /// <summary>
        /// Filters composed from the catalog; null until GetDeviceFilters first runs.
        /// </summary>
        private IEnumerable<IDeviceFilter> deviceFilters;
        /// <summary>
        /// Distinct interface GUIDs of the filters. Enumeration in GetAttachedDevices and
        /// notification registration in MessagePump both iterate it.
        /// </summary>
        private IEnumerable<Guid> deviceInterfaces;

        /// <summary>
        /// Gates only DeviceArrived; removal and release events ignore it.
        /// </summary>
        private bool allowEventNotifications;

    }
}
