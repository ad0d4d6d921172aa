/*
 * Immutable IHearingInstrument snapshot that takes every value through the JSON constructor. Two
 * copy constructors each clone an existing instrument while replacing one piece of state: the
 * firmware data together with the correlation id, or the recoverable-settings flag. HiDataSupplier
 * uses the first copy constructor to attach values read from the device. Every other value,
 * including IdentificationData and RawHiData, passes by reference from the source instrument.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;

internal sealed class DetectedHearingInstrument : IHearingInstrument
{   
    /// <summary>
    /// Parameter names must match property names, ignoring case, for System.Text.Json to bind them.
    /// The two trailing parameters default to null when the JSON has no matching entry.
    /// </summary>
    [JsonConstructor]
    public DetectedHearingInstrument(string port,
        string name,
        Side side,
        IIdentificationData identificationData,
        IFirmwareData firmwareData,
        IReadOnlyDictionary<string, object> rawHiData,
        Version version,
        string model,
        string marketingStyle,
        FittingState fittingState,
        Guid? correlationId = null,
        bool? recoverableSettingsFound = null)
    {
        Name = name;
        Port = port;
        Side = side;
        IdentificationData = identificationData;
        FirmwareData = firmwareData;
        RawHiData = rawHiData;
        Version = version;
        Model = model;
        FittingState = fittingState;
        MarketingStyle = marketingStyle;
        CorrelationId = correlationId;
        RecoverableSettingsFound = recoverableSettingsFound;
    }
     
    /// <summary>
    /// Replaces FirmwareData and CorrelationId together. The source instrument's CorrelationId is
    /// discarded, so passing null clears it, and RecoverableSettingsFound is kept.
    /// </summary>
    public DetectedHearingInstrument(IHearingInstrument instrument, IFirmwareData newFirmwareData, Guid? correlationId) 
        : this(instrument.Port,
            instrument.Name,
            instrument.Side,
            instrument.IdentificationData,
            newFirmwareData,
            instrument.RawHiData,
            instrument.Version,
            instrument.Model,
            instrument.MarketingStyle,
            instrument.FittingState,
            correlationId,
            instrument.RecoverableSettingsFound)
    { }
    
    /// <summary>
    /// Replaces only RecoverableSettingsFound. CorrelationId and FirmwareData are taken from the
    /// source, so a correlation id added earlier survives this copy.
    /// </summary>
    public DetectedHearingInstrument(IHearingInstrument instrument, bool? recoverableSettingsFound) 
        : this(instrument.Port,
            instrument.Name,
            instrument.Side,
            instrument.IdentificationData,
            instrument.FirmwareData,
            instrument.RawHiData,
            instrument.Version,
            instrument.Model,
            instrument.MarketingStyle,
            instrument.FittingState,
            instrument.CorrelationId,
            recoverableSettingsFound)
    { }

    public string Port { get; }

    public string Name { get; }
    
    public Side Side { get; }

    public IIdentificationData IdentificationData { get; }
    
    public IFirmwareData FirmwareData { get; }
    
    public IReadOnlyDictionary<string, object> RawHiData { get; }
    
    public Version Version { get; }
    
    public string Model { get; }
    
    public string MarketingStyle { get; }
    
    public FittingState FittingState { get; }
    
    public Guid? CorrelationId { get; }
    
    public bool? RecoverableSettingsFound { get; }

}
