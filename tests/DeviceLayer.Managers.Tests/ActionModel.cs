using System.Xml.Linq;

namespace DeviceLayer.Managers.Tests;

/// <summary>
/// The instrument model's actions (interface, bindings, UDA workflows) and its runtime memory map.
/// </summary>
internal static partial class InstrumentModel
{
    private const string Impact = "http://www.syrora.com/Impact";
    private const string Corona = "http://www.syrora.com/Corona";

    /// <summary>
    /// Runtime variables in the instrument's RAM (route 01 02): the indicator being demonstrated.
    /// </summary>
    public static readonly XElement RuntimeMemoryMap = XElement.Parse("""
        <memoryMap name="runtime" version="1.0">
          <pools>
            <pool name="p">
              <varInfos>
                <varInfo name="u8"><primitive wl="8" iwl="8" ewl="0" sign="us" /><storage endian="big" /></varInfo>
              </varInfos>
              <convInfos>
                <convInfo name="indicators">
                  <converter primValue="0" enumValue="None" />
                  <converter primValue="1" enumValue="Beep" />
                  <converter primValue="2" enumValue="Chime" />
                </convInfo>
              </convInfos>
              <locInfos>
                <locInfo name="ram"><locator kind="ram" connectionPort="#audsp_pif_fw" offset="0" route="0102" /></locInfo>
              </locInfos>
            </pool>
          </pools>
          <views>
            <view name="indicator">
              <variables>
                <variable name="demonstration" kind="primitive" varInfo="#p.u8" convInfo="#p.indicators" locInfo="#p.ram" address="32" extent="8" dimensions="" distances="" extents="" prototype="" />
              </variables>
            </view>
          </views>
        </memoryMap>
        """);

    public static readonly XElement ActionsInterface = XElement.Parse($"""
        <ActionsInterface xmlns="{Impact}">
          <Actions xmlns="">
            <Action Name="StartIndicatorDemonstration">
              <Inputs><Input Name="IndicatorName" Type="String" /></Inputs>
            </Action>
            <Action Name="StopIndicatorDemonstration" />
          </Actions>
        </ActionsInterface>
        """);

    public static readonly XElement ActionsBindings = new(XName.Get("ActionsBindings", Impact));

    public static readonly Dictionary<string, XElement> ActionWorkflows = new()
    {
        ["StartIndicatorDemonstration"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="StartIndicatorDemonstration" firstStep="set">
              <input xmlns="" slotName="IndicatorName" valueType="String" />
              <step xmlns="" stepName="set" action="setEnumString">
                <argument inlet="item" valueType="String" value="indicator.demonstration" />
                <argument inlet="value" sourceSlot="IndicatorName" />
              </step>
            </workflow>
            """),
        ["StopIndicatorDemonstration"] = XElement.Parse($"""
            <workflow xmlns="{Corona}" name="StopIndicatorDemonstration" firstStep="set">
              <step xmlns="" stepName="set" action="setEnumString">
                <argument inlet="item" valueType="String" value="indicator.demonstration" />
                <argument inlet="value" valueType="String" value="None" />
              </step>
            </workflow>
            """),
    };
}
