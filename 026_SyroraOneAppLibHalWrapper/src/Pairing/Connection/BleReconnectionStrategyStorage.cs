/*
 * Persists the chosen BLE reconnection strategy as its enum name under one preferences key, and
 * reads a per-instrument strategy from an instrument's raw data.
 */
using System;
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection;

public sealed class BleReconnectionStrategyStorage : IBleReconnectionStrategyStorage
{
    private readonly IPreferencesWrapper _preferencesWrapper;
    private const string BleReconnectionStrategyStorageKey = "HAL.ReconnectionStrategy.Storage";

    public BleReconnectionStrategyStorage(IPreferencesWrapper preferencesWrapper)
    {
        _preferencesWrapper = preferencesWrapper;
    }

    public BleReconnectionStrategy GetStrategy()
    {
        var strategyString = _preferencesWrapper.Get(BleReconnectionStrategyStorageKey, string.Empty);
        // A missing key yields an empty string, which fails to parse, so absent or unreadable
        // values come back as Undefined. Parsing ignores case.
        if (!Enum.TryParse(strategyString, ignoreCase: true, out BleReconnectionStrategy result))
        {
            result = BleReconnectionStrategy.Undefined;
        }

        return result;
    }

    public void SetStrategy(BleReconnectionStrategy strategy)
    {
        _preferencesWrapper.Set(BleReconnectionStrategyStorageKey, strategy.ToString());
    }

    public void Clear()
    {
        // After removal, GetStrategy returns Undefined again.
        _preferencesWrapper.RemoveKey(BleReconnectionStrategyStorageKey);
    }

    public BleReconnectionStrategy GetInstrumentBleReconnectionStrategy(IHearingInstrument hearingInstrument)
    {
        // Falls back to Explicit when the raw data lacks the key, holds a non-string value, or
        // holds a string that is not a strategy name.
        var result = hearingInstrument.RawHiData.TryGetValue("HAL.ReconnectionStrategy", out object? data) &&
        Enum.TryParse(data as string, ignoreCase: true, out BleReconnectionStrategy ble)
            ? ble
            : BleReconnectionStrategy.Explicit;

        return result;
    }
}
