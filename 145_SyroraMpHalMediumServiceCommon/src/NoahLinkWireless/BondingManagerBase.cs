/*
 * Keeps the bonded devices in memory, keyed by bonding address and paired with the local time of
 * bonding, and runs every access under one lock. Initialize must run first. It stores the
 * application id, executable and base directory once, asks the subclass to load the stored
 * entries, then prunes them. AddBondedDevice and RemoveBondedDevice change the set and then call
 * UpdateDeviceIdentities, which drops entries older than two hours and hands the write to the
 * subclass. GetDeviceIdentitiesFilePath picks the folder for the bonding file from the resolved
 * company name, creating folders under the temp path when needed.
 */
using System.Globalization;
using System.Xml.Serialization;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless;

public abstract class BondingManagerBase : IBondingManager
{
    public ILogger? Logger => logger;

    public IEnumerable<IDeviceIdentity> DeviceIdentities
    {
        get
        {
            lock (bondingSync)
            {
                // The dictionary is created non-null, so this guards only against a subclass
                // assigning null to the protected field.
                if (deviceIdentities == null)
                {
                    return Enumerable.Empty<IDeviceIdentity>();
                }

                // Ordered by bonding time, oldest first. The result is a snapshot taken while the
                // lock is held.
                return deviceIdentities.Values.OrderBy(kv => kv.Value).Select(kvp => kvp.Key).ToList();
            }
        }
    }

    private const string fileName = "NoahlinkWirelessBondedDevices.xml";
    private const string cathiApplicationName = "CATHI";
    private readonly ILogger? logger;
    private readonly IReadOnlyList<(string CompanyName, string ApplicationName)> supportedCompanies;

    private readonly object bondingSync = new object();
    /// <summary>
    /// The key is IDeviceIdentity.AddressValue. The DateTime is the bonding time, which sets the
    /// order of DeviceIdentities and the two-hour expiry in UpdateDeviceIdentities. Every access in
    /// this class is under bondingSync.
    /// </summary>
    protected Dictionary<long, KeyValuePair<IDeviceIdentity, DateTime>> deviceIdentities = new ();
    /// <summary>
    /// Stays null until Initialize runs. Once it is set, later Initialize calls return without
    /// doing anything.
    /// </summary>
    private int? applicationId;
    private string? executable;
    private string? baseDirectory;
    protected string deviceIdentitiesFilePath = default!;

    public BondingManagerBase(ILoggerProvider? loggerProvider)
    {
        logger = loggerProvider?.GetLogger(GetType().ToString());
        // Order matters because ResolveCompanyName returns the first match. "Oticon Medical" comes
        // before "Oticon", and "GenieMedical" before "Genie", so an executable named
        // "GenieMedical.exe", which also contains "Genie", resolves to "Oticon Medical".
        supportedCompanies = new List<(string, string)>()
        {
            ("Oticon Medical", "GenieMedical"),
            ("Oticon", "Genie"),
            ("Philips LanmeRix", "LanmeRix"),
            ("Bernafon", "Oasis"),
            ("Sonic", "EXPRESSfit"),
        };
    }

    protected string? GetCompanyName()
    {
        // Only ids 1 and 4 give a name. Any other id, or a call before Initialize while the field
        // is null, gives null.
        return this.applicationId switch
        {
            1 => ResolveCompanyName(),
            4 => cathiApplicationName,
            _ => null,
        };
    }

    /// <summary>
    /// Uses the company folder under CommonApplicationData only if its Common subfolder already
    /// exists. Otherwise it builds and creates the same layout under the temp directory, using the
    /// assembly name when no company resolves.
    /// </summary>
    protected virtual string GetDeviceIdentitiesFilePath()
    {
        var configPath = string.Empty;
        var companyName = GetCompanyName();

        // Try to get the company path based on the application
        if (companyName != null)
        {
            var pathFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            configPath = Path.Combine(pathFolder, companyName, "Common");
        }

        // Check if the configuration path matches a company path and that the path actually exists
        if (Directory.Exists(configPath))
        {
            return Path.Combine(configPath, fileName);
        }

        // If no company path, fallback to generic config path
        var programData = Environment.GetEnvironmentVariable("temp") ?? AppContext.BaseDirectory;
        programData = programData ?? new FileInfo(typeof(BondingManagerBase).Assembly.Location).DirectoryName;

        if (companyName == null)
        {
            companyName = typeof(BondingManagerBase).Assembly.GetName().Name!;
        }

        // Is the base product name folder created
        if (!Directory.Exists(Path.Combine(programData, companyName)))
        {
            Directory.CreateDirectory(Path.Combine(programData, companyName));
        }

        configPath = Path.Combine(programData, companyName, "Common");

        // If folder structure not created, create it
        if (!Directory.Exists(configPath))
        {
            Directory.CreateDirectory(configPath);
        }

        return Path.Combine(configPath, fileName);
    }

    /// <summary>
    /// Either test is enough: the base directory contains the company name, or the executable
    /// contains the application name. Both compare case-insensitively. Exceptions are logged and
    /// turned into a null result.
    /// </summary>
    private string? ResolveCompanyName()
    {
        try
        {
            foreach (var companyInfo in this.supportedCompanies)
            {
                var companyName = companyInfo.CompanyName;
                var applicationName = companyInfo.ApplicationName;

                if (IsCompanyNamePresentInPath(companyName) || IsApplicationNamePresentInExecutable(applicationName))
                {
                    return companyName;
                }
            }
        }
        catch (Exception ex)
        {
            this.logger?.Error(
                $"Error resolving the company name for the Noahlink Wireless device bonding file. Error: {ex.Message}",
                ex,
                nameof(this.ResolveCompanyName));
        }

        return null;
    }

    private bool IsCompanyNamePresentInPath(string companyName)
    {
        // A null baseDirectory gives a null int?, and null >= 0 is false, so there is no match.
        // The executable check works the same way.
        return this.baseDirectory?.IndexOf(companyName, StringComparison.InvariantCultureIgnoreCase) >= 0;
    }

    private bool IsApplicationNamePresentInExecutable(string? applicationName)
    {
        return this.executable?.IndexOf(applicationName, StringComparison.InvariantCultureIgnoreCase) >= 0;
    }

    public IDeviceIdentity? GetDeviceIdentity(long bondingAddress)
    {
        lock (bondingSync)
        {
            if (deviceIdentities.TryGetValue(bondingAddress, out var deviceIdentity))
            {
                return deviceIdentity.Key;
            }

            return null;
        }
    }

    public bool IsPortBonded(string port)
    {
        lock (bondingSync)
        {
            // Linear scan comparing ports with ordinal string equality.
            return deviceIdentities?.Any(kvp => kvp.Value.Key.Port == port) ?? false;
        }
    }

    public void AddBondedDevice(IDeviceIdentity deviceIdentity, IBleDeviceWrapper bleDevice, string cpDeviceSerialNumber)
    {
        lock (bondingSync)
        {
            logger?.Debug(() => $"BLE Device with address {deviceIdentity!.Address} is Bonded");
            // A first bond passes bleDevice.ActualAddress into the port position of Create. A
            // rebond reuses the port already stored.
            if (!deviceIdentities!.TryGetValue(deviceIdentity.AddressValue, out var bondedDevice))
            {
                deviceIdentities.Add(
                    deviceIdentity.AddressValue,
                    new KeyValuePair<IDeviceIdentity, DateTime>(
                        deviceIdentity.Create(
                            deviceIdentity,
                            bleDevice.ActualAddress,
                            cpDeviceSerialNumber),
                        DateTime.Now));
            }
            else
            {
                var bondingDate = bondedDevice.Value;
                var port = bondedDevice.Key.Port;
                // The entry is replaced, not edited. It keeps the old port but resets the bonding
                // time to now, which restarts its two-hour lifetime.
                deviceIdentities.Remove(deviceIdentity.AddressValue);
                deviceIdentities.Add(
                    deviceIdentity.AddressValue,
                    new KeyValuePair<IDeviceIdentity, DateTime>(
                        deviceIdentity.Create(
                            deviceIdentity,
                            port,
                            cpDeviceSerialNumber),
                        DateTime.Now));

                logger?.Warn(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Ble device with Address {0} is rebonded at {1}, previous bonding at {2}",
                        deviceIdentity.AddressValue,
                        DateTime.Now,
                        bondingDate),
                    "AddBondedDevice");
            }

            // Persists every time, even when nothing expired, because the set has just changed.
            // The lock is reentrant, so the nested lock in UpdateDeviceIdentities does not block.
            UpdateDeviceIdentities(persistDeviceIdentities: true);
        }
    }

    public void RemoveBondedDevice(string address, Dictionary<string, long> resolvedIdentities)
    {
        lock (bondingSync)
        {
            logger?.Debug(() => FormattableString.Invariant($"Removing Device Identity {address}"));
            // resolvedIdentities maps the address string to the long dictionary key. A missing
            // mapping or key is only logged and nothing is written.
            if (resolvedIdentities.TryGetValue(address, out var bondedAddress))
            {
                if (deviceIdentities.Remove(bondedAddress))
                {
                    UpdateDeviceIdentities(persistDeviceIdentities: true);
                }
                else
                {
                    logger?.Error(FormattableString.Invariant($"Failed to remove Device Identity {address}"));
                }
            }
            else
            {
                logger?.Error(FormattableString.Invariant($"Device Identity key {address} not found."));
            }
        }
    }

    public void UpdateDeviceIdentities(bool persistDeviceIdentities = false)
    {
        lock (bondingSync)
        {
            // Iterates over a copy so entries can be removed from the dictionary inside the loop.
            foreach (var deviceIdentity in deviceIdentities.ToList())
            {
                var timeDifference = (DateTime.Now - deviceIdentity.Value.Value).TotalHours;
                // Example: bonded at 10:00 and checked at 12:30 gives 2.5 hours, so the entry is
                // removed. Exactly 2.0 hours is kept.
                if (timeDifference > 2)
                {
                    deviceIdentities.Remove(deviceIdentity.Key);
                    persistDeviceIdentities = true;
                }
            }

            // The subclass always gets the call. The flag is true if the caller asked for it or if
            // at least one entry expired.
            WriteDeviceIdentities(persistDeviceIdentities);
        }
    }

    public void Initialize(int appId, string? executable, string? baseDirectory)
    {
        lock (this.bondingSync)
        {
            // Only the first call takes effect. Later calls with other arguments are ignored.
            if (this.applicationId != null)
            {
                return;
            }

            this.applicationId = appId;
            this.executable = executable;
            this.baseDirectory = baseDirectory;

            // The three fields are set before this call, so GetCompanyName and
            // GetDeviceIdentitiesFilePath already see them if the override uses them.
            this.ReadDeviceIdentities();

            if (deviceIdentities != null && deviceIdentities.Count > 0)
            {
                // Prunes without forcing a write. A write is requested only if an entry expired.
                UpdateDeviceIdentities();
            }
        }
    }

    /// <summary>
    /// Runs while bondingSync is held, from Initialize.
    /// </summary>
    protected abstract void ReadDeviceIdentities();

    /// <summary>
    /// Runs while bondingSync is held. The argument tells whether the set changed and should be
    /// stored.
    /// </summary>
    protected abstract void WriteDeviceIdentities(bool persistDeviceIdentities);
}
