/*
 * Nine optional usage counts, one for each streaming kind named by the properties. Every parameter
 * is uint?, so swapping two positional arguments still compiles; callers must keep the
 * constructor's order, which matches the property order.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public sealed class StreamingUsage
{
    public StreamingUsage(uint? obleAnalog, uint? obleMicPartner, uint? obleMicTable, uint? obleTv, uint? obleBtPhone, uint? obleBtMusic, uint? ableOneWay, uint? ableTwoWay, uint? ashaOneWay)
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
    public uint? ObleAnalog { get; }
    public uint? ObleMicPartner { get; }
    public uint? ObleMicTable { get; }
    public uint? ObleTv { get; }
    public uint? ObleBtPhone { get; }
    public uint? ObleBtMusic { get; }
    public uint? AbleOneWay { get; }
    public uint? AbleTwoWay { get; }
    public uint? AshaOneWay { get; }
}
