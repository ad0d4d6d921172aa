/*
 * Immutable, sealed record of nine nullable streaming durations, one per streaming kind. The
 * constructor assigns them in argument order, and the class has no other logic.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

using System;

public sealed class StreamingUsage
{
    /// <summary>
    /// All nine parameters share the type TimeSpan?, so swapping two arguments still compiles and
    /// silently stores a duration under the wrong property. Named arguments guard against this.
    /// </summary>
    public StreamingUsage(TimeSpan? obleAnalog, TimeSpan? obleMicPartner, TimeSpan? obleMicTable, TimeSpan? obleTv, TimeSpan? obleBtPhone, TimeSpan? obleBtMusic, TimeSpan? ableOneWay, TimeSpan? ableTwoWay, TimeSpan? ashaOneWay)
    {
        ObleAnalog = obleAnalog;
        ObleMicPartner = obleMicPartner;
        ObleMicTable = obleMicTable;
        ObleTv = obleTv;
        ObleBtPhone = obleBtPhone;
        ObleBtMusic = obleBtMusic;
        AbleOneWay = ableOneWay;
        AbleTwoWay = ableTwoWay;
        AshaOneWay = ashaOneWay;
    }

    public TimeSpan? ObleAnalog { get; }

    public TimeSpan? ObleMicPartner { get; }

    public TimeSpan? ObleMicTable { get; }

    public TimeSpan? ObleTv { get; }

    public TimeSpan? ObleBtPhone { get; }

    public TimeSpan? ObleBtMusic { get; }

    public TimeSpan? AbleOneWay { get; }

    public TimeSpan? AbleTwoWay { get; }

    public TimeSpan? AshaOneWay { get; }
}
