using System.Xml.Linq;
using Syrora.MpConfig.Composition;
using HearingInstrument.StandIn;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using InstrumentModel = DeviceLayer.Managers.Tests.InstrumentModel;

namespace OneApp.Libs.Tests;

/// <summary>
/// Test data: the device-layer tests' instrument model (<see cref="InstrumentModel"/>) with the HIID properties the HAL
/// wrapper reads from a detected instrument (side, brand, model key versions, fitting application, styles and the
/// wireless names): one more DIET entry "WrapperIdentity" (key 5, NVRAM file 13) and the wireless file (6).
/// </summary>
internal static class HalInstrumentModel
{
    private const int WrapperIdentityFile = 13;
    private const int WirelessFile = 6;

    public static HiidInterfaceInfo HiidInterface { get; } = new()
    {
        Version = InstrumentModel.HiidVersion,
        Document = Extend(InstrumentModel.HiidInterface.Document, """
            <HIIDInterface>
              <XBLEEntry Link="WrapperIdentity" />
              <DIETEntry Name="WrapperIdentity" Key="K5" Fixed="true" Resident="false" />
              <HIIDEntry Name="EIMGenericModelKey" Group="Identity">
                <Property Name="GenericModelVersion" Type="Version" KeyRef="K5" Dimensions="[3]" />
              </HIIDEntry>
              <HIIDEntry Name="EIMProductModelKey" Group="Identity">
                <Property Name="InternalInstrumentBrand" Type="UInt" KeyRef="K5" />
                <Property Name="BrandedProductModelVersion" Type="Version" KeyRef="K5" Dimensions="[3]" />
              </HIIDEntry>
              <HIIDEntry Name="EIMHardwarePlatformConfigurationKey" Group="Identity">
                <Property Name="HardwarePlatformConfigurationVersion" Type="Version" KeyRef="K5" Dimensions="[3]" />
                <Property Name="AudiologicalStyle" Type="String" KeyRef="K5" />
              </HIIDEntry>
              <HIIDEntry Name="ApplicationStagingInfo" Group="Application">
                <Property Name="FittedSide" Type="String" KeyRef="K5" />
                <Property Name="FittingApplicationId" Type="String" KeyRef="K5" />
                <Property Name="FittingApplicationVersion" Type="Version" KeyRef="K5" Dimensions="[3]" />
                <Property Name="ApplicationLastUpdate" Type="DateTime" KeyRef="K5" Dimensions="[3]" />
              </HIIDEntry>
              <HIIDEntry Name="PlatformVersionInfo" Group="Platform">
                <Property Name="PrimaryAppVersion" Type="Version" KeyRef="K5" Dimensions="[3]" />
                <Property Name="MaintenanceAppVersion" Type="Version" KeyRef="K5" Dimensions="[3]" />
              </HIIDEntry>
              <HIIDEntry Name="Wireless" Group="Wireless">
                <Property Name="gap_device_name" Type="String" KeyRef="K1" />
                <Property Name="software_revision_string" Type="String" KeyRef="K1" />
              </HIIDEntry>
            </HIIDInterface>
            """),
    };

    public static XElement HiidMemoryMap { get; } = ExtendMemoryMap();

    public static XElement HiidMappings { get; } = ExtendMappings();

    /// <summary>
    /// The HIID reader that makes a version property of one register vector (major, minor, revision).
    /// </summary>
    public static readonly XElement VersionVectorReader = XElement.Parse("""
        <function xmlns="http://www.syrora.com/Corona" name="ReadVersionVector" firstStep="make">
          <input xmlns="" slotName="version" valueType="VectorInt" />
          <output xmlns="" slotName="hiid_if_var" valueType="Version" />
          <step xmlns="" stepName="make" action="opVersion" targetSlot="hiid_if_var">
            <argument inlet="version" sourceSlot="version" />
          </step>
        </function>
        """);

    /// <summary>
    /// The HIID reader that makes a date property of its register vector (year, month, day).
    /// </summary>
    public static readonly XElement DateReader = XElement.Parse("""
        <function xmlns="http://www.syrora.com/Corona" name="ReadDate" firstStep="make">
          <input xmlns="" slotName="date" valueType="VectorInt" />
          <output xmlns="" slotName="hiid_if_var" valueType="DateTime" />
          <step xmlns="" stepName="make" action="opDateTime" targetSlot="hiid_if_var">
            <argument inlet="date" sourceSlot="date" />
          </step>
        </function>
        """);

    /// <summary>The names the model gives the values the instrument stores.</summary>
    public const string GapDeviceName = "Stand-in HI";
    public const string SoftwareRevision = "1.2.3";
    public static readonly DateTime LastUpdate = new(2026, 5, 4);

    /// <summary>
    /// Gives the HAL host's instrument model the wrapper's HIID properties.
    /// </summary>
    public static void Apply(DeviceLayer.Engines.Tests.ModelFixture model)
    {
        model.HiidInterface = HiidInterface;
        model.HiidMemoryMap = HiidMemoryMap;
        model.HiidMappings = HiidMappings;
        model.HiidReaders = [.. model.HiidReaders, VersionVectorReader, DateReader];
    }

    /// <summary>
    /// The model's style relations (style 501: an audiological style on the hardware platform 3), written into the host's
    /// configuration database through MpConfig's own document writer.
    /// </summary>
    public static void WriteStyleRelations(DeviceLayer.Managers.Tests.Host models)
    {
        var writer = models.Services.GetRequiredService<Syrora.MpConfig.Core.IConfigurationBackendUpdaterService>("MpConfig");
        var result = writer.InsertDocument("StyleRelations.StyleRelations", XElement.Parse($"""
            <StyleRelations>
              <Style Uid="{StyleUid}"><AudiologicalStyle Id="RIC"><HardwarePlatform Uid="{DeviceLayer.Engines.Tests.ModelFixture.HardwarePlatformUid}" /></AudiologicalStyle></Style>
            </StyleRelations>
            """)).GetAwaiter().GetResult();
        if (!result.Success)
        {
            throw new InvalidOperationException("Style relations not written.", result.RelatedException);
        }
    }

    public const uint StyleUid = 501;

    /// <summary>
    /// Stores the wrapper's HIID entry on the instrument (left side, brand 2, style RIC, fitting application 3.1.0,
    /// last updated 2026-05-04, all model key versions 1.0.0, firmware: primary application 9.0.0 (no known
    /// hearing-device generation, so the wrapper keeps to the GATT path), maintenance application 1.0.0) and its wireless names.
    /// </summary>
    public static HearingInstrumentDevice WithWrapperHiid(this HearingInstrumentDevice instrument)
    {
        // Five DIET entries now: the fifth, key 5 in NVRAM file 13 (28 bytes).
        instrument.WriteNvramFile(instrument.NvramFileNumber, 50, [(byte)InstrumentModel.HiidVersion.Major, (byte)InstrumentModel.HiidVersion.Minor, 0, 5]);
        instrument.WriteNvramFile(instrument.NvramFileNumber, 80, [0, 5, 0, WrapperIdentityFile, 0, 28]);
        instrument.WriteNvramFile(WrapperIdentityFile, 0, [1, 0, 0, 2, 1, 0, 0, 1, 0, 0, 1, 1, 1, 3, 1, 0]);
        instrument.WriteNvramFile(WrapperIdentityFile, 16, [(byte)(LastUpdate.Year >> 8), (byte)LastUpdate.Year, 0, (byte)LastUpdate.Month, 0, (byte)LastUpdate.Day]);
        instrument.WriteNvramFile(WrapperIdentityFile, 22, [9, 0, 0, 1, 0, 0]);
        instrument.WriteNvramFile(WirelessFile, 0, [1, 0, 0, 0, 0, 0, 0, 0, 1]);
        return instrument;
    }

    private static XElement Extend(XElement document, string additions)
    {
        // Properties of an entry the model already has join that entry.
        var result = new XElement(document);
        foreach (var element in XElement.Parse(additions).Elements())
        {
            var entry = element.Name == "HIIDEntry"
                ? result.Elements("HIIDEntry").FirstOrDefault(e => (string)e.Attribute("Name") == (string)element.Attribute("Name"))
                : null;
            if (entry is null)
            {
                result.Add(element);
            }
            else
            {
                entry.Add(element.Elements());
            }
        }

        return result;
    }

    private static XElement ExtendMemoryMap()
    {
        var map = new XElement(InstrumentModel.HiidMemoryMap);
        var pool = map.Element("pools").Element("pool");
        pool.Element("varInfos").Add(XElement.Parse("""<varInfo name="u16"><primitive wl="16" iwl="16" ewl="0" sign="us" /><storage endian="big" /></varInfo>"""));
        pool.Element("locInfos").Add(XElement.Parse("""<locInfo name="wrapper"><locator kind="nvram_diet" index="5" /></locInfo>"""));
        var hiid = map.Element("views").Elements("view").Single(v => (string)v.Attribute("name") == "hiid");
        hiid.Element("views").Add(XElement.Parse("""
            <view name="WrapperIdentity">
              <variables>
                <variable name="generic_model_version" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.wrapper" address="0" extent="8" dimensions="3" distances="8" extents="8" prototype="" />
                <variable name="brand" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.wrapper" address="3" extent="8" dimensions="" distances="" extents="" prototype="" />
                <variable name="product_model_version" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.wrapper" address="4" extent="8" dimensions="3" distances="8" extents="8" prototype="" />
                <variable name="hardware_platform_version" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.wrapper" address="7" extent="8" dimensions="3" distances="8" extents="8" prototype="" />
                <variable name="audiological_style" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.wrapper" address="10" extent="8" dimensions="" distances="" extents="" prototype="" />
                <variable name="fitted_side" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.wrapper" address="11" extent="8" dimensions="" distances="" extents="" prototype="" />
                <variable name="fitting_application_id" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.wrapper" address="12" extent="8" dimensions="" distances="" extents="" prototype="" />
                <variable name="fitting_application_version" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.wrapper" address="13" extent="8" dimensions="3" distances="8" extents="8" prototype="" />
                <variable name="primary_app_version" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.wrapper" address="22" extent="8" dimensions="3" distances="8" extents="8" prototype="" />
                <variable name="maintenance_app_version" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.wrapper" address="25" extent="8" dimensions="3" distances="8" extents="8" prototype="" />
                <variable name="last_update" kind="primitive" varInfo="#p.u16" convInfo="#p.same" locInfo="#p.wrapper" address="16" extent="16" dimensions="3" distances="16" extents="16" prototype="" />
              </variables>
            </view>
            """));
        return map;
    }

    private static XElement ExtendMappings()
    {
        var mappings = new XElement(InstrumentModel.HiidMappings);
        var frame = mappings.Element("ContentMappingFrame");
        // The application the wrapper's session runs as (application id 3) is one the model names.
        frame.Element("Variables").Elements("Variable").Single(v => (string)v.Attribute("LinkValue") == "ApplicationId")
            .Element("Enumerations").Add(XElement.Parse("""<Enumeration ID="App" Value="3" />"""));
        frame.Element("Variables").Add(XElement.Parse($"""
            <Variables>
              <Variable Register="hiid.WrapperIdentity.brand" LinkValue="InternalInstrumentBrand" />
              <Variable Register="hiid.WrapperIdentity.audiological_style" LinkValue="AudiologicalStyle">
                <Enumerations><Enumeration ID="RIC" Value="1" /></Enumerations>
              </Variable>
              <Variable Register="hiid.WrapperIdentity.fitted_side" LinkValue="FittedSide">
                <Enumerations><Enumeration ID="Left" Value="1" /><Enumeration ID="Right" Value="2" /></Enumerations>
              </Variable>
              <Variable Register="hiid.WrapperIdentity.fitting_application_id" LinkValue="FittingApplicationId">
                <Enumerations><Enumeration ID="Fitting" Value="1" /></Enumerations>
              </Variable>
              <Variable Register="aufw_pack.rf3_hiid_wireless.gap_device_name" LinkValue="gap_device_name">
                <Enumerations><Enumeration ID="{GapDeviceName}" Value="1" /></Enumerations>
              </Variable>
              <Variable Register="aufw_pack.rf3_hiid_wireless.software_revision_string" LinkValue="software_revision_string">
                <Enumerations><Enumeration ID="{SoftwareRevision}" Value="1" /></Enumerations>
              </Variable>
            </Variables>
            """).Elements());
        frame.Element("Functions").Add(
            VersionFunction("GenericModelVersion", "generic_model_version"),
            VersionFunction("BrandedProductModelVersion", "product_model_version"),
            VersionFunction("HardwarePlatformConfigurationVersion", "hardware_platform_version"),
            VersionFunction("FittingApplicationVersion", "fitting_application_version"),
            VersionFunction("PrimaryAppVersion", "primary_app_version"),
            VersionFunction("MaintenanceAppVersion", "maintenance_app_version"),
            XElement.Parse("""
                <Function Name="ApplicationLastUpdate" ReaderName="ReadDate">
                  <Inputs><Input LinkValue="ApplicationLastUpdate" /></Inputs>
                  <Outputs><Output Register="hiid.WrapperIdentity.last_update" Name="date" /></Outputs>
                </Function>
                """));
        return mappings;
    }

    private static XElement VersionFunction(string property, string register) => XElement.Parse($"""
        <Function Name="{property}" ReaderName="ReadVersionVector">
          <Inputs><Input LinkValue="{property}" /></Inputs>
          <Outputs><Output Register="hiid.WrapperIdentity.{register}" Name="version" /></Outputs>
        </Function>
        """);
}
