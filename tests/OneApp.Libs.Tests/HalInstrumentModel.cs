using System.Xml.Linq;
using HearingInstrument.StandIn;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using InstrumentModel = DeviceLayer.Managers.Tests.InstrumentModel;

namespace OneApp.Libs.Tests;

/// <summary>
/// Test data: the device-layer tests' instrument model (<see cref="InstrumentModel"/>) with the HIID properties the HAL
/// wrapper reads from a detected instrument (side, brand, model key versions, fitting application, styles and the
/// wireless names): the wrapper's properties of the fitting identity DIET entry (key 5, NVRAM file 13); side, brand, style,
/// product model and fitting application versions and the wireless names are the instrument model's own.
/// </summary>
internal static class HalInstrumentModel
{
    private const int WrapperIdentityFile = 13;

    public static HiidInterfaceInfo HiidInterface { get; } = new()
    {
        Version = InstrumentModel.HiidVersion,
        Document = Extend(InstrumentModel.HiidInterface.Document, """
            <HIIDInterface>
              <HIIDEntry Name="EIMGenericModelKey" Group="Identity">
                <Property Name="GenericModelVersion" Type="Version" KeyRef="K5" Dimensions="[3]" />
              </HIIDEntry>
              <HIIDEntry Name="EIMHardwarePlatformConfigurationKey" Group="Identity">
                <Property Name="HardwarePlatformConfigurationVersion" Type="Version" KeyRef="K5" Dimensions="[3]" />
              </HIIDEntry>
              <HIIDEntry Name="ApplicationStagingInfo" Group="Application">
                <Property Name="FittingApplicationId" Type="String" KeyRef="K5" />
                <Property Name="ApplicationLastUpdate" Type="DateTime" KeyRef="K5" Dimensions="[3]" />
              </HIIDEntry>
              <HIIDEntry Name="PlatformVersionInfo" Group="Platform">
                <Property Name="PrimaryAppVersion" Type="Version" KeyRef="K5" Dimensions="[3]" />
                <Property Name="MaintenanceAppVersion" Type="Version" KeyRef="K5" Dimensions="[3]" />
              </HIIDEntry>
            </HIIDInterface>
            """),
    };

    public static XElement HiidMemoryMap { get; } = ExtendMemoryMap();

    public static XElement HiidMappings { get; } = ExtendMappings();

    /// <summary>The names the model gives the values the instrument stores.</summary>
    public const string GapDeviceName = InstrumentModel.GapDeviceName;
    public const string SoftwareRevision = InstrumentModel.SoftwareRevision;
    public static readonly DateTime LastUpdate = new(2026, 5, 4);

    /// <summary>
    /// Gives the HAL host's instrument model the wrapper's HIID properties.
    /// </summary>
    public static void Apply(DeviceLayer.Engines.Tests.ModelFixture model)
    {
        model.HiidInterface = HiidInterface;
        model.HiidMemoryMap = HiidMemoryMap;
        model.HiidMappings = HiidMappings;
    }

    /// <summary>
    /// Stores the wrapper's HIID properties on the instrument (brand 2, style RIC, fitting application id,
    /// last updated 2026-05-04, generic model and hardware platform versions 1.0.0, firmware: primary application 2.0.0 (hearing-device
    /// generation 5.2, older than the UTL remote-control services, so the wrapper takes the GATT path), maintenance application 1.0.0,
    /// final image 5.0.0).
    /// </summary>
    public static HearingInstrumentDevice WithWrapperHiid(this HearingInstrumentDevice instrument)
    {
        // The fifth DIET entry, key 5 in NVRAM file 13, is the instrument model's fitting identity.
        instrument.WriteNvramFile(WrapperIdentityFile, 0, [1, 0, 0, 2]);
        instrument.WriteNvramFile(WrapperIdentityFile, 7, [1, 0, 0, 1]);
        instrument.WriteNvramFile(WrapperIdentityFile, 12, [1]);
        instrument.WriteNvramFile(WrapperIdentityFile, 16, [(byte)(LastUpdate.Year >> 8), (byte)LastUpdate.Year, 0, (byte)LastUpdate.Month, 0, (byte)LastUpdate.Day]);
        instrument.WriteNvramFile(WrapperIdentityFile, 22, [2, 0, 0, 1, 0, 0]);
        // Final image 5.0.0, the oldest the app supports (the identity's final image version, address 44).
        instrument.WriteNvramFile(WrapperIdentityFile, 44, [5, 0, 0]);
        return instrument;
    }

    private static XElement Extend(XElement document, string additions)
    {
        // Properties of an entry the model already has join that entry.
        var result = new XElement(document);
        foreach (var element in XElement.Parse(additions).Elements())
        {
            var entry = element.Name == "HIIDEntry"
                ? result.Descendants("HIIDEntry").FirstOrDefault(e => (string)e.Attribute("Name") == (string)element.Attribute("Name"))
                : null;
            if (entry is null)
            {
                result.Add(element);
            }
            else
            {
                (entry.Element("Properties") ?? entry).Add(element.Elements());
            }
        }

        return result;
    }

    private static XElement ExtendMemoryMap()
    {
        var map = new XElement(InstrumentModel.HiidMemoryMap);
        var hiid = map.Element("views").Elements("view").Single(v => (string)v.Attribute("name") == "hiid");
        // The wrapper's registers in the instrument model's fitting identity entry.
        hiid.Element("views").Elements("view").Single(v => (string)v.Attribute("name") == "FittingIdentity").Element("variables").Add(XElement.Parse("""
              <variables>
                <variable name="generic_model_version" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="0" extent="8" dimensions="3" distances="8" extents="8" prototype="" />
                <variable name="hardware_platform_version" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="7" extent="8" dimensions="3" distances="8" extents="8" prototype="" />
                <variable name="fitting_application_id" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="12" extent="8" dimensions="" distances="" extents="" prototype="" />
                <variable name="primary_app_version" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="22" extent="8" dimensions="3" distances="8" extents="8" prototype="" />
                <variable name="maintenance_app_version" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="25" extent="8" dimensions="3" distances="8" extents="8" prototype="" />
                <variable name="last_update" kind="primitive" varInfo="#p.u16" convInfo="#p.same" locInfo="#p.identity" address="16" extent="16" dimensions="3" distances="16" extents="16" prototype="" />
              </variables>
            """).Elements());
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
              <Variable Register="hiid.FittingIdentity.fitting_application_id" LinkValue="FittingApplicationId">
                <Enumerations><Enumeration ID="Fitting" Value="1" /></Enumerations>
              </Variable>
            </Variables>
            """).Elements());
        frame.Element("Functions").Add(
            VersionFunction("GenericModelVersion", "generic_model_version"),
            VersionFunction("HardwarePlatformConfigurationVersion", "hardware_platform_version"),
            VersionFunction("PrimaryAppVersion", "primary_app_version"),
            VersionFunction("MaintenanceAppVersion", "maintenance_app_version"),
            XElement.Parse("""
                <Function Name="ApplicationLastUpdate" ReaderName="ReadDate">
                  <Inputs><Input LinkValue="ApplicationLastUpdate" /></Inputs>
                  <Outputs><Output Register="hiid.FittingIdentity.last_update" Name="date" /></Outputs>
                </Function>
                """));
        return mappings;
    }

    private static XElement VersionFunction(string property, string register) => XElement.Parse($"""
        <Function Name="{property}" ReaderName="ReadVersionVector">
          <Inputs><Input LinkValue="{property}" /></Inputs>
          <Outputs><Output Register="hiid.FittingIdentity.{register}" Name="version" /></Outputs>
        </Function>
        """);
}
