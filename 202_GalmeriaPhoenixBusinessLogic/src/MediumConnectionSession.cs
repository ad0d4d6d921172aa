/*
 * Carries the state of one instrument connection within a fitting session: identifiers, detection
 * status, per-side connection, battery and mode data, and the detected and expected instruments.
 * Per-side values live in Sideable containers, and Copy rebuilds each container side by side from
 * StrictSides, calling Copy on every reference-type element. ConnectionState is the one per-side
 * member the setter keeps non-null; the other containers and arrays stay null in the copy whenever
 * they are null in the source.
 */
using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

namespace Galmeria.Phoenix.BusinessLogic;

[DataContract]
[SessionDataContract]
public class MediumConnectionSession
{
    /// <summary>
    /// A new instance starts with an empty container, and the setter rejects null, so readers such
    /// as Copy use ConnectionState without a null check.
    /// </summary>
    private Sideable<InstrumentConnectionState> connectionState = new Sideable<InstrumentConnectionState>();

    [DataMember(Order = 10)]
    public string MediumConnectionId { get; set; } = default!;

    [DataMember(Order = 20)]
    public string MediumConnectionString { get; set; } = default!;

    [DataMember(Order = 30)]
    public string FittingSessionId { get; set; } = default!;

    [DataMember(Order = 40)]
    public InstrumentDetectionStatus DetectionStatus { get; set; }

    [DataMember(Order = 50)]
    public Sideable<InstrumentConnectionState> ConnectionState
    {
        get => connectionState;
        // Throws ArgumentNullException rather than storing null.
        set => connectionState = value ?? throw new ArgumentNullException(nameof(value), "Cannot set ConnectionState to null.");
    }

    [DataMember(Order = 60)]
    public InstrumentBase[]? DetectedInstruments { get; set; }

    [DataMember(Order = 70)]
    public Sideable<TechnicalMode>? CurrentTechnicalMode { get; set; }

    [DataMember(Order = 80)]
    public Sideable<DeviceDataBackup>? DeviceDataToRevertTo { get; set; }

    [DataMember(Order = 90)]
    public bool AutoConnectRecommended { get; set; }

    [DataMember(Order = 100)]
    public Guid SafetyKey { get; set; }

    [DataMember(Order = 110)]
    public Sideable<BatteryLifespan>? BatteryLifespan { get; set; }

    [DataMember(Order = 120)]
    public Sideable<int>? BatteryLevel { get; set; }

    [DataMember(Order = 130)]
    public bool EnableCoreDumpQuerying { get; set; }

    [DataMember(Order = 140)]
    public InstrumentBase[]? ExpectedInstrumentsForDetectionWithAutoConnect { get; set; }

    [DataMember(Order = 150)]
    public Sideable<BatteryChargingState>? BatteryChargingState { get; set; }

    [DataMember(Order = 160)]
    public bool IsMediumAssigned { get; set; }

    public MediumConnectionSession Copy()
    {
        // Scalars and strings are assigned directly; CurrentTechnicalMode goes through Select with
        // an identity mapping instead of per-side Copy calls.
        var dc = new MediumConnectionSession
        {
            DetectionStatus = DetectionStatus,
            MediumConnectionId = MediumConnectionId,
            FittingSessionId = FittingSessionId,
            MediumConnectionString = MediumConnectionString,
            CurrentTechnicalMode = CurrentTechnicalMode?.Select(x => x),
        };
        dc.AutoConnectRecommended = AutoConnectRecommended;
        dc.SafetyKey = SafetyKey;
        dc.EnableCoreDumpQuerying = EnableCoreDumpQuerying;
        dc.IsMediumAssigned = IsMediumAssigned;

        // A fresh container is filled only with the sides StrictSides yields, each connection
        // state copied through its own Copy.
        dc.ConnectionState = new Sideable<InstrumentConnectionState>();
        foreach (var side in ConnectionState.StrictSides())
        {
            dc.ConnectionState.Assign(side, ConnectionState.Value(side).Copy());
        }

        if (DetectedInstruments != null)
        {
            // The new array has the same length, and each slot receives its own copy of the
            // instrument; every element must be non-null, since Copy is called on it.
            dc.DetectedInstruments = new InstrumentBase[DetectedInstruments.Length];
            for (var i = 0; i < DetectedInstruments.Length; i++)
            {
                dc.DetectedInstruments[i] = DetectedInstruments[i].Copy();
            }
        }

        if (DeviceDataToRevertTo != null)
        {
            // Rebuilt side by side like ConnectionState, with each backup copied through its own
            // Copy.
            dc.DeviceDataToRevertTo = new Sideable<DeviceDataBackup>();
            foreach (var side in DeviceDataToRevertTo.StrictSides())
            {
                dc.DeviceDataToRevertTo.Assign(side, DeviceDataToRevertTo.Value(side).Copy());
            }
        }

        if (BatteryLevel != null)
        {
            dc.BatteryLevel = new Sideable<int>();
            // Only sides present in the source are copied, as for the other members.
            foreach (var side in BatteryLevel.StrictSides())
            {
                // The level is an int, so the value itself is assigned and no Copy is needed.
                dc.BatteryLevel.Assign(side, BatteryLevel.Value(side));
            }
        }

        if (BatteryLifespan != null)
        {
            // Each side's lifespan is copied, so changing a threshold on the copy leaves the
            // source unchanged.
            dc.BatteryLifespan = new Sideable<BatteryLifespan>();
            foreach (var side in BatteryLifespan.StrictSides())
            {
                dc.BatteryLifespan.Assign(side, BatteryLifespan.Value(side).Copy());
            }
        }

        if (BatteryChargingState != null)
        {
            dc.BatteryChargingState = new Sideable<BatteryChargingState>();
            // Only sides present in the source are read and copied.
            foreach (var side in BatteryChargingState.StrictSides())
            {
                dc.BatteryChargingState.Assign(side, BatteryChargingState.Value(side).Copy());
            }
        }

        if (ExpectedInstrumentsForDetectionWithAutoConnect != null)
        {
            // Copied element by element, like DetectedInstruments, with the same rule that
            // elements must be non-null.
            dc.ExpectedInstrumentsForDetectionWithAutoConnect = new InstrumentBase[ExpectedInstrumentsForDetectionWithAutoConnect.Length];
            for (var i = 0; i < ExpectedInstrumentsForDetectionWithAutoConnect.Length; i++)
            {
                dc.ExpectedInstrumentsForDetectionWithAutoConnect[i] = ExpectedInstrumentsForDetectionWithAutoConnect[i].Copy();
            }
        }

        // The copy is complete here; a member added to the class must also be added above, or
        // copies will lose it.
        return dc;
    }
}
