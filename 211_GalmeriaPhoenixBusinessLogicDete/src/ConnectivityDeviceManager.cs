/*
 * Keeps the BLE bonding list and the GAP device names that are stored per side in a fitting
 * session's instrument selection. Write operations open a session transaction. When a medium
 * connection session exists, they let bonding support change the paired devices and then commit.
 * Afterwards they rebuild a merged bonding list from each side's BlePairedDevices and publish it
 * to the event broker as XML. Read operations return that merged list or the per-side names
 * without opening a transaction, and SetBleDeviceName commits only when a name actually differs
 * and then raises BleDeviceNameChanged.
 */
using Phoenix.Serialize;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

/// <summary>
/// Handles the BLE bonding list and the BLE device names of the instruments in a fitting session.
/// </summary>
[Export("Implementation", typeof(IConnectivityDeviceManager), IsSingleton = true)]
internal class ConnectivityDeviceManager : IConnectivityDeviceManager, ILoggable
{
    #region Private member
    private readonly ISessionStorage sessionStorage;
    private readonly IBondingSupport bondingSupport;
    private readonly IFittingEngineEventBroker callback;
    private readonly IMediumConnectionStorage mediumConnectionStorage;
    /// <summary>
    /// Wrapped in Lazy, so the feature toggle configuration is only resolved when SetBleDeviceName
    /// reaches the toggle check, after the session and selection checks have passed.
    /// </summary>
    private readonly Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration;
    #endregion
    #region Interface Properties

    /// <summary>
    /// May be null, because the logging constructor parameter is optional and defaults to null.
    /// </summary>
    public ILogging Logging { get; private set; }
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="ConnectivityDeviceManager"/> class.
    /// </summary>
    /// <param name="sessionStorage">Session storage</param>
    /// <param name="mediumConnectionStorage">MediumConnection storage.</param>
    /// <param name="bondingSupport">Bonding support.</param>
    /// <param name="callback">Broker callback.</param>
    /// <param name="queryFeatureTogglesConfiguration">feature toggle manager.</param>
    /// <param name="logging">Logging.</param>
    [ImportingConstructor]
    public ConnectivityDeviceManager(
        ISessionStorage sessionStorage,
        IMediumConnectionStorage mediumConnectionStorage,
        IBondingSupport bondingSupport,
        IFittingEngineEventBroker callback,
        Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration,
        [Instance(IsOptional = true)] ILogging<ConnectivityDeviceManager> logging = null)
    {
        this.sessionStorage = sessionStorage;
        this.mediumConnectionStorage = mediumConnectionStorage;
        this.bondingSupport = bondingSupport;
        this.callback = callback;
        this.queryFeatureTogglesConfiguration = queryFeatureTogglesConfiguration;
        this.Logging = logging;
    }

    #region private helpers
    /// <summary>
    /// For debug use
    /// </summary>
    private void LogSessionData(SessionData sessionData)
    {
        // Only logs; a missing session or selection ends the method after a debug line.
        if (sessionData == null)
        {
            this.Log().Debug("sessionData==null");
            return;
        }
        if (sessionData.InstrumentSelection == null)
        {
            this.Log().Debug("sessionData.InstrumentSelection==null");
            return;
        }

        foreach (StrictSide side in sessionData.InstrumentSelection.StrictSides())
        {
            // Checked per side, so a side whose BlePairedDevices is null is skipped even when the
            // sensor is enabled.
            if (((ISensorLogging)this.Log()).IsSensorEnabled("BlePairedDevices")
                && sessionData.InstrumentSelection.Value(side).BlePairedDevices != null)
            {
                string bondingString = string.Format(CultureInfo.InvariantCulture, "BLE BondingList for side: <{0}>", side);
                ((ISensorLogging)this.Log()).Sensor(sessionData.InstrumentSelection.Value(side).BlePairedDevices, "BlePairedDevices", bondingString);
            }
        }
    }

    /// <inheritdoc cref="IConnectivityDeviceManager.RequestListOfBleBondedDevices(string)"/>.
    public void RequestListOfBleBondedDevices(string fittingSessionId)
    {
        this.Log().Info("RequestListOfBleBondedDevices:{0}", fittingSessionId);

        // Without a write transaction nothing is refreshed or published.
        if (!TryGetSessionForWrite(fittingSessionId, out ISessionDataTransaction tx))
        {
            return;
        }

        // The using disposes the transaction at the end; only the local helper commits.
        using (tx)
        {
            // Runs before the transform so the published list reflects the refreshed paired
            // devices. If the helper returns early, the list is built from the session as it
            // stands, uncommitted.
            UpdateSessionFromHearingInstruments();

            BleConnectivityDevice[] bleBondingList = TransformBleSessionData(tx.Session);
            this.OnBondingListChanged(fittingSessionId, bleBondingList);

            this.Log().Info("RequestListOfBleBondedDevices: sessionData saved! Have fun using it :-). Session id <{0}> ", fittingSessionId);
            this.LogSessionData(tx.Session);
        }


        // Local helpers
        void UpdateSessionFromHearingInstruments()
        {
            // The local helper captures tx and fittingSessionId from the enclosing method; with no
            // medium session it returns without committing.
            if (!TryGetMediumSessionForRead(fittingSessionId, out MediumConnectionSession? mediumSessionData))
            {
                return;
            }

            var instrumentSelection = tx.Session.InstrumentSelection;
            if(instrumentSelection == null)
            {
                this.Log().Error(nameof(RequestListOfBleBondedDevices) + ": No instrument selection available for session:<{0}>", fittingSessionId);
                return;
            }
            // Every strict side of the selection is passed, so bonding support updates each
            // present side in one call.
            bondingSupport.UpdatePairedDevicesSessionList(tx.Session, mediumSessionData, instrumentSelection.StrictSides().ToArray());
            tx.Commit();
        }
    }

    public BleConnectivityDevice[] GetBleBondedDevices(string fittingSessionId)
    {
        this.Log().Info("GetBleBondedDevices:{0}", fittingSessionId);
        
        // A missing session yields an empty array rather than null, and this path logs nothing
        // because TryGetSessionForRead does not log.
        if (!TryGetSessionForRead(fittingSessionId, out SessionData? sessionData))
        {
            return Array.Empty<BleConnectivityDevice>();
        }

        return TransformBleSessionData(sessionData);
    }

    public void DeleteBleDeviceBonding(string fittingSessionId, BleConnectivityDevice bleDevice)
    {
        this.Log().Info("DeleteBleDeviceBonding:{0}", fittingSessionId);

        if(!TryGetSessionForWrite(fittingSessionId, out ISessionDataTransaction? transaction, nameof(DeleteBleDeviceBonding)))
        {
            return;
        }

        // The using declaration keeps the transaction open until the method ends, after the list
        // has been published and logged.
        using var tx = transaction;

        // Bonding is deleted and committed only when a medium session is found; otherwise the
        // unchanged session's list is still published.
        if (TryGetMediumSessionForRead(fittingSessionId, out MediumConnectionSession? mediumSessionData,  nameof(DeleteBleDeviceBonding)))
        {
            // The device's Sides and SidableIndex are handed on so bonding support can address the
            // entry on each side.
            bondingSupport.DeleteBonding(tx.Session, mediumSessionData, bleDevice.Sides, bleDevice.SidableIndex);
            tx.Commit();
        }

        BleConnectivityDevice[] bleBondingList = TransformBleSessionData(tx.Session);
        this.OnBondingListChanged(fittingSessionId, bleBondingList);

        this.Log().Info("DeleteBleDeviceBonding: sessionData saved! Have fun using it :-). Session id <{0}> ", fittingSessionId);
        this.LogSessionData(tx.Session);
    }

    /// <summary>
    /// Get devices ble pretty names. 
    /// </summary>
    public Sideable<string> GetBleDeviceName(string fittingSessionId)
    {
        // Returned as is when there is no session or selection, so every side stays unassigned.
        Sideable<string> deviceNames = new Sideable<string>();

        // GetSessionForRead logs its own error for a missing session, so that case produces two
        // error lines.
        var sideLevelValue = this.GetSessionForRead(fittingSessionId)?.InstrumentSelection;
        if (sideLevelValue == null)
        {
            this.Log().Error("GetBleDeviceName: No session available or empty selection for session:<{0}>", fittingSessionId);
            return deviceNames;
        }

        //loop and return the name for both sides.
        foreach (StrictSide side in sideLevelValue.StrictSides())
        {
            InstrumentSelectionData device = sideLevelValue.Value(side);
            deviceNames.Assign(side,device.GapDeviceName);
        }

        return deviceNames;
    }

    /// <summary>
    /// sets the device name
    /// </summary>
    /// <param name="fittingSessionId"></param>
    /// <param name="clientName"></param>
    /// <param name="bleDeviceSuffix"></param>
    public void SetBleDeviceName(string fittingSessionId, string clientName, string bleDeviceSuffix)
    {
        // Null inputs become empty strings so the Replace calls and BleNameHelper always receive a
        // string.
        if (clientName == null)
        {
            clientName = string.Empty;
        }

        if (bleDeviceSuffix == null)
        {
            bleDeviceSuffix = string.Empty;
        }

        if (!this.TryGetSessionForWrite(fittingSessionId, out ISessionDataTransaction tx))
        {
            this.Log().Debug("Could not get fitting session with id '" + fittingSessionId + "' for write.");
            return; // Just return, the engine will report back later, there is nothing we can do.
        }
        using (tx)
        {
            var sideLevelValue = tx.Session.InstrumentSelection;
            if (sideLevelValue == null)
            {
                this.Log().Warn("SetBleDeviceName: No session available or empty selection for session:<{0}>", fittingSessionId);
                // Returning inside the using disposes the transaction without a commit.
                return;
            }
            // Gates both the commit and the broker event, so setting the same name again causes no
            // write and no notification.
            bool hasChanged = false;

            // The toggle picks the naming rule: a helper-built name with the suffix, or the client
            // name with separators stripped.
            if (this.queryFeatureTogglesConfiguration.Value.IsEnabled(FeatureName.BleDeviceNameSuffix))
            {
                // One name is built and applied to every side.
                string newBleName = BleNameHelper.CreateNewBleName(clientName, bleDeviceSuffix);

                foreach (StrictSide side in sideLevelValue.StrictSides())
                {
                    InstrumentSelectionData device = sideLevelValue.Value(side);

                    if (newBleName != device.GapDeviceName)
                    {
                        hasChanged = true;
                        device.GapDeviceName = newBleName;
                        // In this branch the length counts UTF-8 bytes, e.g. "Zoë" gives 4, not 3.
                        device.GapDeviceNameLength = !string.IsNullOrEmpty(device.GapDeviceName) ? Encoding.UTF8.GetByteCount(device.GapDeviceName) : 0;
                    }
                }
            }
            else
            {
                // Colons and semicolons are removed, e.g. "a:b;c" becomes "abc"; the suffix is
                // ignored in this branch.
                string sanitizedName = clientName.Replace(":", string.Empty).Replace(";", string.Empty);

                foreach (StrictSide side in sideLevelValue.StrictSides())
                {
                    InstrumentSelectionData? device = sideLevelValue.Value(side);

                    // Ordinal comparison; a null stored name against an empty new name still
                    // counts as a change.
                    if(!string.Equals(sanitizedName, device.GapDeviceName))
                    {
                        hasChanged = true;
                        device.GapDeviceName = sanitizedName;
                        // Here the length counts UTF-16 characters, not bytes as in the toggled
                        // branch.
                        device.GapDeviceNameLength = !string.IsNullOrEmpty(device.GapDeviceName) ? device.GapDeviceName.Length : 0;
                    }
                }
            }
            if (hasChanged)
            {
                // CommitSession clears IsSaved before committing.
                this.CommitSession(tx);

                // Names are read back from the committed session; a missing side yields null.
                Sideable<string> deviceNames = new Sideable<string>()
                {
                    Left = tx.Session.InstrumentSelection.Left?.GapDeviceName,
                    Right = tx.Session.InstrumentSelection.Right?.GapDeviceName
                };
                this.callback.BleDeviceNameChanged(fittingSessionId, deviceNames);
            }
        }
    }

    /// <summary>
    /// Call the broker with the new bonding list and let it handle the rest.
    /// </summary>
    private void OnBondingListChanged(string fittingSessionId, BleConnectivityDevice[] bondingList)
    {
        // The array is serialized to an XML string; if no broker was injected, nothing is sent.
        this.callback?.BondingListChanged(fittingSessionId, bondingList.ToXmlString());
    }

    /// <summary>
    /// Try get session for read.
    /// </summary>
    private SessionData? GetSessionForRead(string fittingSessionId, [CallerMemberName] string? callerMemberName = null)
    {
        // Reads without a transaction; a missing session is logged with the caller's name and
        // returns null.
        SessionData? sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
        if (sessionData == null)
        {
            this.Log().Error(callerMemberName + ": Session data for fittingSessionId:<{0}> is null", fittingSessionId);
            return null;
        }
        return sessionData;
    }

    /// <summary>
    /// The caller's name is filled in by the compiler so the error line shows which public method
    /// failed.
    /// </summary>
    private bool TryGetSessionForWrite(string fittingSessionId, out ISessionDataTransaction tx, [CallerMemberName] string? callerMemberName = null)
    {
        if (!sessionStorage.TryGetSessionForWrite(fittingSessionId, out tx))
        {
            this.Log().Error(callerMemberName + ": Session data for fittingSessionId:<{0}> is null", fittingSessionId);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Unlike the other helpers, this one does not log a missing session.
    /// </summary>
    private bool TryGetSessionForRead(string fittingSessionId, out SessionData? sessionData)
    {
        sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
        if (sessionData == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A missing medium session is logged only at Info level, and each caller carries on without
    /// the bonding change.
    /// </summary>
    private bool TryGetMediumSessionForRead(string fittingSessionId, out MediumConnectionSession? MediumConnectionSession, [CallerMemberName] string? callerMemberName = null)
    {
        if (!this.mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out MediumConnectionSession))
        {
            this.Log().Info(callerMemberName + ": Medium Session data for fittingSessionId:<{0}> is null", fittingSessionId);
            return false;
        }

        return true;
    }
    /// <summary>
    /// sets saved to false so that backup vale is invalidated as we reset the Detect name
    /// </summary>
    private void CommitSession(ISessionDataTransaction tx)
    {
        // Set before Commit so that the cleared flag is part of the committed state.
        tx.Session.IsSaved = false;
        tx.Commit();
    }

    /// <summary>
    /// Merge a list of <see cref="BleConnectivityDevice"/> that may have individual sides to a combined list that may contain BleConnectivityDevices with both sides
    /// </summary>
    /// <param name="sideableDevices"> The list of <see cref="BleConnectivityDevice"/>, it may be an empty list of nulls, it should not be null</param>
    private static IList<BleConnectivityDevice> MergeSideableDevicesToSingleInstance(IEnumerable<BleConnectivityDevice> sideableDevices)
    {
        // Null is passed through as null; the only caller in this class passes a list, which may
        // be empty.
        if (sideableDevices == null)
        {
            return null;
        }
        // Entries are grouped by Bluetooth address, so a left entry and a right entry with the
        // same address become one device.
        return sideableDevices.GroupBy(x => x.BluetoothAddress).Select(MergeSingleDeviceFromGrouping).ToList();
    }

    private static BleConnectivityDevice MergeSingleDeviceFromGrouping(IGrouping<string, BleConnectivityDevice> grouping)
    {
        // E.g. a left entry plus a right entry give sides [Left, Right] and Paired; a single-side
        // group gives Alone.
        var sides = GetUniqueSides(grouping);
        return new BleConnectivityDevice
        {
            DeviceType = grouping.First().DeviceType,
            BluetoothAddress = grouping.Key,
            SidableIndex = GetSidableIndexes(grouping),
            BinauralPairingState = sides.Length == 2 ? BinauralPairingState.Paired : BinauralPairingState.Alone,
            Sides = sides
        };
    }

    private static Sideable<int> GetSidableIndexes(IEnumerable<BleConnectivityDevice> grouping)
    {
        // Zero counts as "no index". The first non-zero index seen for a side wins, e.g. left
        // indexes 0 then 3 then 5 give Left = 3.
        var dictionaryOfSides = new Dictionary<StrictSide, int>();
        foreach (var device in grouping)
        {
            foreach (var side in device.Sides)
            {
                if (device.SidableIndex.Value(side) != 0 && !dictionaryOfSides.ContainsKey(side))
                {
                    dictionaryOfSides.Add(side, device.SidableIndex.Value(side));
                }
            }
        }
        // A side with no non-zero index in the group gets 0.
        return new Sideable<int>()
        {
            Left = dictionaryOfSides.TryGetValue(StrictSide.Left, out var value) ? value : 0,
            Right = dictionaryOfSides.TryGetValue(StrictSide.Right, out var rightValue) ? rightValue : 0
        };
    }

    private static StrictSide[] GetUniqueSides(IEnumerable<BleConnectivityDevice> grouping)
    {
        // Distinct ensures a side present in several entries is counted once, so the length is 2
        // only when two different sides occur.
        return grouping.SelectMany(device => device.Sides).Distinct().ToArray();
    }

    private BleConnectivityDevice[] TransformBleSessionData(SessionData sessionData)
    {
        // When the selection is null this stays empty and still passes through the merge,
        // producing an empty array.
        var bondingList = new List<BleConnectivityDevice>();
        var sessionInstrumentSelection = sessionData?.InstrumentSelection;

        if (sessionInstrumentSelection != null)
        {
            //we set bluetooth address and device name. 
            foreach (StrictSide side in sessionInstrumentSelection.StrictSides())
            {
                if (sessionInstrumentSelection.Value(side).BlePairedDevices != null)
                {
                    BlePairedDevice[] devices = sessionInstrumentSelection.Value(side).BlePairedDevices;
                    foreach (BlePairedDevice device in devices)
                    {
                        BleConnectivityDevice item = new BleConnectivityDevice();
                        // A fresh BleConnectivityDevice is created per paired device, and the
                        // value Convert returns is what gets added.
                        bondingList.Add(item.Convert(device));
                    }
                }
            }
        }

        return MergeSideableDevicesToSingleInstance(bondingList).ToArray();
    }
    #endregion

}

/// <summary>
/// A container for an individual change made to a setting by the client.
/// </summary>
class ChangedEndUserSetting
{
    /// <summary>
    /// Holds one side's changed setting by name and its new value as strings; the unit name
    /// defaults to an empty string.
    /// </summary>
    internal ChangedEndUserSetting(StrictSide side, string settingName, string newValue, string unitName = "")
    {
        this.Side = side;
        this.SettingName = settingName;
        this.NewValue = newValue;
        this.UnitName = unitName;
    }

    internal StrictSide Side { get; set; }

    internal string SettingName { get; set; }

    internal string NewValue { get; set; }

    internal string UnitName { get; set; }
}
