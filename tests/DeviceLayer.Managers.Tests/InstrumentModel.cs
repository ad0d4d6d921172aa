using System.Xml.Linq;
using HearingInstrument.StandIn;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace DeviceLayer.Managers.Tests;

/// <summary>
/// Test data of one instrument model: its HIID interface 2.1 (one DIET entry, "SerialNumbers", in NVRAM file 5)
/// and the HIID that the instrument stores.
/// </summary>
internal static partial class InstrumentModel
{
    public static readonly Version HiidVersion = new(2, 1);

    public static readonly HiidInterfaceInfo HiidInterface = new()
    {
        Version = HiidVersion,
        Document = XElement.Parse("""
            <HIIDInterface>
              <XBLEEntry Link="SerialNumbers" />
              <DIETEntry Name="SerialNumbers" Key="K1" Fixed="true" Resident="false" />
              <HIIDEntry Name="SerialNumbers" Group="Identity">
                <Property Name="serial_number" Type="String" KeyRef="K1" />
              </HIIDEntry>
              <HIIDEntry Name="ApplicationStagingInfo" Group="Application">
                <Property Name="ApplicationId" Type="String" KeyRef="K1" />
              </HIIDEntry>
            </HIIDInterface>
            """),
    };

    public static readonly XElement HiidMemoryMap = XElement.Parse("""
        <memoryMap name="hiid" version="2.1">
          <pools>
            <pool name="p">
              <varInfos>
                <varInfo name="u32"><primitive wl="32" iwl="32" ewl="0" sign="us" /><storage endian="big" /></varInfo>
                <varInfo name="u8"><primitive wl="8" iwl="8" ewl="0" sign="us" /><storage endian="big" /></varInfo>
              </varInfos>
              <convInfos>
                <convInfo name="same"><converter prim2conv="x" conv2prim="x" /></convInfo>
              </convInfos>
              <locInfos>
                <locInfo name="housing"><locator kind="nvram_diet" index="1" /></locInfo>
                <locInfo name="wireless"><locator kind="nvram_fs" index="6" /></locInfo>
              </locInfos>
            </pool>
          </pools>
          <views>
            <view name="hiid">
              <views>
                <view name="SerialNumbers">
                  <variables>
                    <variable name="serial_number" kind="primitive" varInfo="#p.u32" convInfo="#p.same" locInfo="#p.housing" address="0" extent="32" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
              </views>
            </view>
            <view name="aufw_pack">
              <views>
                <view name="rf3_hiid_wireless">
                  <variables>
                    <variable name="gap_device_name" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.wireless" address="0" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="software_revision_string" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.wireless" address="8" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
              </views>
            </view>
          </views>
        </memoryMap>
        """);

    public static readonly XElement HiidMappings = XElement.Parse("""
        <HIIDMappings Version="2.1">
          <ContentMappingFrame>
            <Variables>
              <!-- The model names the serial numbers it knows. -->
              <Variable Register="hiid.SerialNumbers.serial_number" LinkValue="serial_number">
                <Enumerations>
                  <Enumeration ID="4711" Value="4711" />
                  <Enumeration ID="4712" Value="4712" />
                </Enumerations>
              </Variable>
              <Variable Register="hiid.ApplicationStagingInfo.ApplicationId" LinkValue="ApplicationId">
                <Enumerations>
                  <Enumeration ID="Fitting" Value="1" />
                </Enumerations>
              </Variable>
            </Variables>
          </ContentMappingFrame>
        </HIIDMappings>
        """);

    /// <summary>
    /// Stores the HIID on the instrument: version and DIET table in its HIID file, serial in the entry's file.
    /// </summary>
    public static HearingInstrumentDevice WithHiid(this HearingInstrumentDevice instrument, uint serial)
    {
        instrument.WriteNvramFile(instrument.NvramFileNumber, 50, [(byte)HiidVersion.Major, (byte)HiidVersion.Minor, 0, 1]);
        instrument.WriteNvramFile(instrument.NvramFileNumber, 56, [0, 1, 0, 5, 0, 4]);
        instrument.WriteNvramFile(5, 0, [(byte)(serial >> 24), (byte)(serial >> 16), (byte)(serial >> 8), (byte)serial]);
        return instrument;
    }
}
