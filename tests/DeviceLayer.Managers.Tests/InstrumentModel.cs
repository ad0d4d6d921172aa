using System.Xml.Linq;
using HearingInstrument.StandIn;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace DeviceLayer.Managers.Tests;

/// <summary>
/// Test data of one instrument model: its HIID interface 2.1 (DIET entries SerialNumbers, PlatformVersionInfo,
/// ProductionStagingInfo, ModelKeys and FittingIdentity in NVRAM files 5, 7, 9, 11 and 13, the wireless names in file 6)
/// and the HIID that the instrument stores.
/// </summary>
internal static partial class InstrumentModel
{
    /// <summary>
    /// Must agree with the header bytes WithHiid writes into the instrument's HIID file and with
    /// the HIID selection in the feedback tests. The memory map and mappings documents carry 2.1 as
    /// literal text, so a change here has to be repeated there.
    /// </summary>
    public static readonly Version HiidVersion = new(2, 1);

    /// <summary>
    /// Each DIETEntry gives a block its key, K1 to K5, and each property names by KeyRef the key
    /// whose entry holds it. ModelKeys and FittingIdentity have no HIIDEntry of their own; their
    /// properties sit in the EIM entries and in ApplicationStagingInfo under K4 and K5. Properties
    /// with a Link name a HIPC configuration item, and their Restrictions list the values given for
    /// it.
    /// </summary>
    public static readonly HiidInterfaceInfo HiidInterface = new()
    {
        Version = HiidVersion,
        Document = XElement.Parse("""
            <HIIDInterface>
              <XBLEEntry Link="SerialNumbers" />
              <XBLEEntry Link="PlatformVersionInfo" />
              <XBLEEntry Link="ProductionStagingInfo" />
              <XBLEEntry Link="ModelKeys" />
              <XBLEEntry Link="FittingIdentity" />
              <XBLEEntry Link="application_staging_xble" />
              <DIETEntry Name="SerialNumbers" Key="K1" Fixed="true" Resident="false" />
              <HIIDEntry Name="SerialNumbers" Group="Identity">
                <Property Name="serial_number" Type="String" KeyRef="K1" />
                <Property Name="companion_serial_number" Type="String" KeyRef="K5" />
              </HIIDEntry>
              <DIETEntry Name="PlatformVersionInfo" Key="K2" Fixed="true" Resident="false" />
              <HIIDEntry Name="PlatformVersionInfo" Group="Platform">
                <Property Name="ReleasePackageVersion" Type="Version" KeyRef="K2" Dimensions="[3]" />
                <Property Name="RunTimeMemoryMapVersion" Type="Version" KeyRef="K2" Dimensions="[2]" />
                <Property Name="RuntimeCommandMapVersion" Type="Version" KeyRef="K2" Dimensions="[2]" />
                <Property Name="FinalImageVersion" Type="Version" KeyRef="K5" Dimensions="[3]" />
              </HIIDEntry>
              <DIETEntry Name="ProductionStagingInfo" Key="K3" Fixed="false" Resident="false" />
              <HIIDEntry Name="ProductionStagingInfo" Group="Production">
                <Property Name="FittingState" Type="String" KeyRef="K3" />
              </HIIDEntry>
              <DIETEntry Name="ModelKeys" Key="K4" Fixed="true" Resident="false" />
              <DIETEntry Name="FittingIdentity" Key="K5" Fixed="false" Resident="false" />
              <HIIDEntry Name="EIMGenericModelKey" Group="Identity">
                <Property Name="GenericModel" Type="UInt" KeyRef="K4" />
              </HIIDEntry>
              <HIIDEntry Name="FittingSystemData" Group="Fitting">
                <Property Name="FittingDataVersion" Type="Version" KeyRef="K3" Dimensions="[3]" />
                <Property Name="FittingDataSize" Type="UInt" KeyRef="K3" />
                <Property Name="FittingDataChecksum" Type="UInt" KeyRef="K3" />
                <Property Name="FittingData" Type="VectorInt" KeyRef="K3" Dimensions="[4000]" />
              </HIIDEntry>
              <!-- The product model key (brand, model), the hardware platform configuration (removable speaker, audiological
                   style) and the acoustics the HIPC configuration names (HIPC.EarPiece.A ...), as MpConfig's HIPC conversion reads them. -->
              <HIIDEntries>
                <HIIDEntry Name="EIMProductModelKey" Group="Identity">
                  <Properties>
                      <Property Name="InternalInstrumentModel" Type="UInt" KeyRef="K4" />
                      <Property Name="InternalInstrumentBrand" Type="UInt" KeyRef="K5" />
                      <Property Name="BrandedProductModelVersion" Type="Version" KeyRef="K5" Dimensions="[3]" />
                      <Property Name="GainReduction" Type="Int" KeyRef="K5" />
                  </Properties>
                </HIIDEntry>
                <HIIDEntry Name="EIMHardwarePlatformConfigurationKey" Group="Identity">
                  <Properties>
                      <Property Name="HardwarePlatformConfiguration" Type="UInt" KeyRef="K4" />
                      <Property Name="RemovableSpeaker" Type="String" KeyRef="K5" Link="HIPC.RemovableSpeaker"><Restrictions><Restriction Value="Yes" /><Restriction Value="No" /></Restrictions></Property>
                      <Property Name="AudiologicalStyle" Type="String" KeyRef="K5" Link="HIPC.AudiologicalStyle"><Restrictions><Restriction Value="RIC" /></Restrictions></Property>
                  </Properties>
                </HIIDEntry>
                <HIIDEntry Name="EIMAcousticalModelKey" Group="Identity">
                  <Properties>
                      <Property Name="EarPiece" Type="String" KeyRef="K4" Link="HIPC.EarPiece"><Restrictions><Restriction Value="A" /><Restriction Value="B" /></Restrictions></Property>
                      <Property Name="Hook" Type="String" KeyRef="K4" Link="HIPC.Hook"><Restrictions><Restriction Value="A" /><Restriction Value="B" /></Restrictions></Property>
                      <Property Name="Vent" Type="String" KeyRef="K4" Link="HIPC.Vent"><Restrictions><Restriction Value="A" /><Restriction Value="B" /></Restrictions></Property>
                      <Property Name="Tubing" Type="String" KeyRef="K4" Link="HIPC.Tubing"><Restrictions><Restriction Value="A" /><Restriction Value="B" /></Restrictions></Property>
                      <Property Name="FittingLevelAcoustics" Type="String" KeyRef="K4" Link="HIPC.FittingLevelAcoustics"><Restrictions><Restriction Value="A" /><Restriction Value="B" /></Restrictions></Property>
                  </Properties>
                </HIIDEntry>
              </HIIDEntries>
              <HIIDEntry Name="ApplicationStagingInfo" Group="Application">
                <Property Name="ApplicationId" Type="String" KeyRef="K1" />
                <Property Name="FittedSide" Type="String" KeyRef="K5" />
                <Property Name="FittingApplicationVersion" Type="Version" KeyRef="K5" Dimensions="[3]" />
                <Property Name="FittingApplicationMinimumVersion" Type="Version" KeyRef="K5" Dimensions="[3]" />
                <Property Name="FittingID" Type="VectorInt" KeyRef="K5" Dimensions="[16]" />
                <Property Name="FittedHIState" Type="String" KeyRef="K5" />
                <Property Name="FittingPassword" Type="String" KeyRef="K5" />
                <Property Name="FittingPasswordExpiryDate" Type="DateTime" KeyRef="K5" Dimensions="[3]" />
              </HIIDEntry>
              <HIIDEntry Name="Wireless" Group="Wireless">
                <Property Name="gap_device_name" Type="String" KeyRef="K1" />
                <Property Name="software_revision_string" Type="String" KeyRef="K1" />
              </HIIDEntry>
            </HIIDInterface>
            """),
    };

    /// <summary>
    /// Every register is an unsigned big-endian integer of 8, 16 or 32 bits passed through the
    /// identity converter x, so the stored bytes are the register value. Locations 1 to 5 are DIET
    /// entries by index, while 6, 8 and 12 are NVRAM files, and addresses count bytes within them.
    /// For example, fitting_application_version is three u8 at address 13 of the identity entry, so
    /// bytes 3, 1, 0 read as 3.1.0. FittingID spans 128 bits, sixteen bytes from address 4 of the
    /// runtime location.
    /// </summary>
    public static readonly XElement HiidMemoryMap = XElement.Parse("""
        <memoryMap name="hiid" version="2.1">
          <pools>
            <pool name="p">
              <varInfos>
                <varInfo name="u32"><primitive wl="32" iwl="32" ewl="0" sign="us" /><storage endian="big" /></varInfo>
                <varInfo name="u8"><primitive wl="8" iwl="8" ewl="0" sign="us" /><storage endian="big" /></varInfo>
                <varInfo name="u16"><primitive wl="16" iwl="16" ewl="0" sign="us" /><storage endian="big" /></varInfo>
              </varInfos>
              <convInfos>
                <convInfo name="same"><converter prim2conv="x" conv2prim="x" /></convInfo>
              </convInfos>
              <locInfos>
                <locInfo name="housing"><locator kind="nvram_diet" index="1" /></locInfo>
                <locInfo name="platform"><locator kind="nvram_diet" index="2" /></locInfo>
                <locInfo name="production"><locator kind="nvram_diet" index="3" /></locInfo>
                <locInfo name="model"><locator kind="nvram_diet" index="4" /></locInfo>
                <locInfo name="identity"><locator kind="nvram_diet" index="5" /></locInfo>
                <locInfo name="wireless"><locator kind="nvram_fs" index="6" /></locInfo>
                <locInfo name="runtime"><locator kind="nvram_fs" index="8" /></locInfo>
                <locInfo name="fitting"><locator kind="nvram_fs" index="12" /></locInfo>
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
                <view name="PlatformVersionInfo">
                  <variables>
                    <variable name="release_package_major" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.platform" address="0" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="release_package_minor" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.platform" address="1" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="release_package_revision" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.platform" address="2" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="runtime_memory_map_major" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.platform" address="3" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="runtime_memory_map_minor" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.platform" address="4" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="runtime_memory_map_revision" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.platform" address="5" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="runtime_command_map_major" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.platform" address="6" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="runtime_command_map_minor" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.platform" address="7" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="runtime_command_map_revision" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.platform" address="8" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
                <!-- The fitting state where the runtime memory map has it (runtime NVRAM), so the state the chip service persists is detected again. -->
                <view name="ProductionStagingInfo">
                  <variables>
                    <variable name="fitting_state" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.runtime" address="3" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
                <view name="ModelKeys">
                  <variables>
                    <variable name="generic_model" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.model" address="0" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="internal_instrument_model" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.model" address="1" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="hardware_platform" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.model" address="2" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
                <view name="FittingIdentity">
                  <variables>
                    <variable name="product_model_version" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="4" extent="8" dimensions="3" distances="8" extents="8" prototype="" />
                    <variable name="fitting_application_version" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="13" extent="8" dimensions="3" distances="8" extents="8" prototype="" />
                    <variable name="fitting_application_minimum_version" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="28" extent="8" dimensions="3" distances="8" extents="8" prototype="" />
                    <variable name="fitting_password" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="32" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="fitting_password_expiry_date" kind="primitive" varInfo="#p.u16" convInfo="#p.same" locInfo="#p.identity" address="33" extent="16" dimensions="3" distances="16" extents="16" prototype="" />
                    <variable name="gain_reduction" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="39" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="companion_serial_number" kind="primitive" varInfo="#p.u32" convInfo="#p.same" locInfo="#p.identity" address="40" extent="32" dimensions="" distances="" extents="" prototype="" />
                    <variable name="final_image_version" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="44" extent="8" dimensions="3" distances="8" extents="8" prototype="" />
                    <variable name="brand" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="3" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="audiological_style" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="10" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="removable_speaker" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.identity" address="11" extent="8" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
              </views>
            </view>
            <!-- The application staging registers where the runtime memory map has them (runtime NVRAM, fitting system data). -->
            <view name="hiid_pack">
              <views>
                <view name="application_staging_xble">
                  <variables>
                    <variable name="FittedHIState" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.runtime" address="2" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="FittingID" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.runtime" address="4" extent="128" dimensions="16" distances="8" extents="8" prototype="" />
                    <variable name="FittedSide" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4055" extent="8" dimensions="" distances="" extents="" prototype="" />
                    <variable name="ApplicationId" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.fitting" address="4054" extent="8" dimensions="" distances="" extents="" prototype="" />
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
                <!-- The serial number the instrument keeps resident (format in the top nibble, then the number), which the
                     firmware upgrade checks before it writes an image. -->
                <view name="resident_serial_number">
                  <variables>
                    <variable name="serial_number" kind="primitive" varInfo="#p.u8" convInfo="#p.same" locInfo="#p.wireless" address="16" extent="32" dimensions="4" distances="8" extents="8" prototype="" />
                  </variables>
                </view>
              </views>
            </view>
          </views>
        </memoryMap>
        """);

    /// <summary>
    /// The HIID memory map of the model's UTL instruments, which give their HIID by device info entry (DIET key): the
    /// registers of <see cref="HiidMemoryMap"/> that lie in a DIET entry, in device info entry packs by its key.
    /// </summary>
    public static XElement UtlHiidMemoryMap()
    {
        // Maps each DIET location by its reference form to its index, e.g. "#p.housing" to "1" and
        // "#p.identity" to "5". The three nvram_fs locations are left out, so a variable placed
        // there fails the test below.
        var dietKeys = HiidMemoryMap.Descendants("locInfo").Where(l => (string)l.Element("locator").Attribute("kind") == "nvram_diet")
            .ToDictionary(l => "#p." + (string)l.Attribute("name"), l => (string)l.Element("locator").Attribute("index"));
        // Takes the views under the first top-level view, hiid, and keeps only those whose
        // variables all lie in DIET locations. ProductionStagingInfo drops out because its
        // fitting_state lies in #p.runtime, which leaves SerialNumbers, PlatformVersionInfo,
        // ModelKeys and FittingIdentity. A pack's key comes from its first variable's location,
        // since each kept view here uses a single location. The copied variables lose their
        // locInfo attribute, as the pack key now names the location.
        var entries = HiidMemoryMap.Element("views").Element("view").Element("views").Elements("view")
            .Select(view => (view, variables: view.Element("variables").Elements().ToArray()))
            .Where(entry => entry.variables.All(v => dietKeys.ContainsKey((string)v.Attribute("locInfo"))))
            .Select(entry => new XElement("pack", new XAttribute("name", (string)entry.view.Attribute("name")), new XAttribute("category", "device_info_entry_pack"),
                new XAttribute("key", dietKeys[(string)entry.variables[0].Attribute("locInfo")]),
                new XElement("variables", entry.variables.Select(v => new XElement(v.Name, v.Attributes().Where(a => a.Name != "locInfo"))))));
        // Keeps the root's name and attributes (hiid, version 2.1) and its pools, but replaces
        // views with a single hiid pack holding the packs built above. The hiid_pack and aufw_pack
        // views are not carried over. Adding elements that already have a parent makes LINQ to XML
        // clone them, so HiidMemoryMap itself is not changed.
        return new XElement(HiidMemoryMap.Name, HiidMemoryMap.Attributes(), HiidMemoryMap.Element("pools"),
            new XElement("packs", new XElement("pack", new XAttribute("name", "hiid"), new XElement("packs", entries))));
    }

    /// <summary>
    /// Variables tie a register path to a HIID property. Their Enumerations translate between the
    /// name the property shows and the raw value stored; for example, fitting_state raw 1 is
    /// Incomplete, the state WithHiid writes, and FittingTests expects that name in its refusal.
    /// Functions combine several registers through the reader and writer named by ReaderName and
    /// WriterName, which must match the name attributes of the function documents below. Four of
    /// them name only a reader.
    /// </summary>
    public static readonly XElement HiidMappings = XElement.Parse("""
        <HIIDMappings Version="2.1">
          <ContentMappingFrame>
            <Variables>
              <!-- The model names the serial numbers it knows. -->
              <Variable Register="hiid.SerialNumbers.serial_number" LinkValue="serial_number">
                <Enumerations>
                  <Enumeration ID="20264711" Value="20264711" />
                  <Enumeration ID="20264712" Value="20264712" />
                </Enumerations>
              </Variable>
              <!-- The fitting system data (the serialized device data) and its size and checksum. -->
              <Variable Register="hiid.FittingSystemData.size" LinkValue="FittingDataSize" />
              <Variable Register="hiid.FittingSystemData.checksum" LinkValue="FittingDataChecksum" />
              <Variable Register="hiid.FittingSystemData.data" LinkValue="FittingData" />
              <Variable Register="hiid.ProductionStagingInfo.fitting_state" LinkValue="FittingState">
                <Enumerations>
                  <Enumeration ID="New" Value="0" />
                  <Enumeration ID="Incomplete" Value="1" />
                  <Enumeration ID="Completed" Value="2" />
                </Enumerations>
              </Variable>
              <!-- The instrument names its model: generic model, internal instrument model and hardware platform. -->
              <Variable Register="hiid.ModelKeys.generic_model" LinkValue="GenericModel" />
              <Variable Register="hiid.ModelKeys.internal_instrument_model" LinkValue="InternalInstrumentModel" />
              <Variable Register="hiid.ModelKeys.hardware_platform" LinkValue="HardwarePlatformConfiguration" />
              <!-- Its brand and hardware platform configuration: brand 2, removable speaker, audiological style RIC. -->
              <Variable Register="hiid.FittingIdentity.brand" LinkValue="InternalInstrumentBrand" />
              <Variable Register="hiid.FittingIdentity.removable_speaker" LinkValue="RemovableSpeaker">
                <Enumerations><Enumeration ID="No" Value="0" /><Enumeration ID="Yes" Value="1" /></Enumerations>
              </Variable>
              <Variable Register="hiid.FittingIdentity.audiological_style" LinkValue="AudiologicalStyle">
                <Enumerations><Enumeration ID="RIC" Value="1" /></Enumerations>
              </Variable>
              <!-- The acoustics the device data carries. -->
              <Variable Register="hiid_pack.eim_data_xble.EarPiece" LinkValue="EarPiece"><Enumerations><Enumeration ID="A" Value="1" /><Enumeration ID="B" Value="2" /></Enumerations></Variable>
              <Variable Register="hiid_pack.eim_data_xble.Hook" LinkValue="Hook"><Enumerations><Enumeration ID="A" Value="1" /><Enumeration ID="B" Value="2" /></Enumerations></Variable>
              <Variable Register="hiid_pack.eim_data_xble.Vent" LinkValue="Vent"><Enumerations><Enumeration ID="A" Value="1" /><Enumeration ID="B" Value="2" /></Enumerations></Variable>
              <Variable Register="hiid_pack.eim_data_xble.Tubing" LinkValue="Tubing"><Enumerations><Enumeration ID="A" Value="1" /><Enumeration ID="B" Value="2" /></Enumerations></Variable>
              <Variable Register="hiid_pack.eim_data_xble.FittingLevelAcoustics" LinkValue="FittingLevelAcoustics"><Enumerations><Enumeration ID="A" Value="1" /><Enumeration ID="B" Value="2" /></Enumerations></Variable>
              <Variable Register="hiid.ApplicationStagingInfo.ApplicationId" LinkValue="ApplicationId">
                <Enumerations>
                  <Enumeration ID="Fitting" Value="1" />
                </Enumerations>
              </Variable>
              <!-- The fitting identity: side, state, PIN code (0000: none), gain reduction, companion serial number, fitting id. -->
              <Variable Register="hiid_pack.application_staging_xble.FittedSide" LinkValue="FittedSide">
                <Enumerations><Enumeration ID="None" Value="0" /><Enumeration ID="Left" Value="1" /><Enumeration ID="Right" Value="2" /></Enumerations>
              </Variable>
              <Variable Register="hiid_pack.application_staging_xble.FittedHIState" LinkValue="FittedHIState">
                <Enumerations><Enumeration ID="Normal" Value="0" /><Enumeration ID="Technical" Value="1" /></Enumerations>
              </Variable>
              <Variable Register="hiid.FittingIdentity.fitting_password" LinkValue="FittingPassword">
                <Enumerations><Enumeration ID="0000" Value="0" /></Enumerations>
              </Variable>
              <Variable Register="hiid.FittingIdentity.gain_reduction" LinkValue="GainReduction" />
              <Variable Register="hiid.FittingIdentity.companion_serial_number" LinkValue="companion_serial_number">
                <Enumerations><Enumeration ID="20264712" Value="20264712" /></Enumerations>
              </Variable>
              <Variable Register="hiid_pack.application_staging_xble.FittingID" LinkValue="FittingID" />
              <!-- The wireless names the instrument keeps (device name, software revision). -->
              <Variable Register="aufw_pack.rf3_hiid_wireless.gap_device_name" LinkValue="gap_device_name">
                <Enumerations><Enumeration ID="Stand-in HI" Value="1" /></Enumerations>
              </Variable>
              <Variable Register="aufw_pack.rf3_hiid_wireless.software_revision_string" LinkValue="software_revision_string">
                <Enumerations><Enumeration ID="1.2.3" Value="1" /></Enumerations>
              </Variable>
            </Variables>
            <Functions>
              <Function Name="ReleasePackageVersion" ReaderName="ReadVersion" WriterName="WriteVersion">
                <Inputs><Input LinkValue="ReleasePackageVersion" /></Inputs>
                <Outputs>
                  <Output Register="hiid.PlatformVersionInfo.release_package_major" Name="major" />
                  <Output Register="hiid.PlatformVersionInfo.release_package_minor" Name="minor" />
                  <Output Register="hiid.PlatformVersionInfo.release_package_revision" Name="revision" />
                </Outputs>
              </Function>
              <Function Name="FittingDataVersion" ReaderName="ReadVersion" WriterName="WriteVersion">
                <Inputs><Input LinkValue="FittingDataVersion" /></Inputs>
                <Outputs>
                  <Output Register="hiid.FittingSystemData.version_major" Name="major" />
                  <Output Register="hiid.FittingSystemData.version_minor" Name="minor" />
                  <Output Register="hiid.FittingSystemData.version_revision" Name="revision" />
                </Outputs>
              </Function>
              <Function Name="RunTimeMemoryMapVersion" ReaderName="ReadVersion">
                <Inputs><Input LinkValue="RunTimeMemoryMapVersion" /></Inputs>
                <Outputs>
                  <Output Register="hiid.PlatformVersionInfo.runtime_memory_map_major" Name="major" />
                  <Output Register="hiid.PlatformVersionInfo.runtime_memory_map_minor" Name="minor" />
                  <Output Register="hiid.PlatformVersionInfo.runtime_memory_map_revision" Name="revision" />
                </Outputs>
              </Function>
              <Function Name="BrandedProductModelVersion" ReaderName="ReadVersionVector">
                <Inputs><Input LinkValue="BrandedProductModelVersion" /></Inputs>
                <Outputs><Output Register="hiid.FittingIdentity.product_model_version" Name="version" /></Outputs>
              </Function>
              <Function Name="FittingApplicationVersion" ReaderName="ReadVersionVector" WriterName="WriteVersionVector">
                <Inputs><Input LinkValue="FittingApplicationVersion" /></Inputs>
                <Outputs><Output Register="hiid.FittingIdentity.fitting_application_version" Name="version" /></Outputs>
              </Function>
              <Function Name="FittingApplicationMinimumVersion" ReaderName="ReadVersionVector" WriterName="WriteVersionVector">
                <Inputs><Input LinkValue="FittingApplicationMinimumVersion" /></Inputs>
                <Outputs><Output Register="hiid.FittingIdentity.fitting_application_minimum_version" Name="version" /></Outputs>
              </Function>
              <Function Name="FinalImageVersion" ReaderName="ReadVersionVector">
                <Inputs><Input LinkValue="FinalImageVersion" /></Inputs>
                <Outputs><Output Register="hiid.FittingIdentity.final_image_version" Name="version" /></Outputs>
              </Function>
              <Function Name="FittingPasswordExpiryDate" ReaderName="ReadDate" WriterName="WriteDate">
                <Inputs><Input LinkValue="FittingPasswordExpiryDate" /></Inputs>
                <Outputs><Output Register="hiid.FittingIdentity.fitting_password_expiry_date" Name="date" /></Outputs>
              </Function>
              <Function Name="RuntimeCommandMapVersion" ReaderName="ReadVersion">
                <Inputs><Input LinkValue="RuntimeCommandMapVersion" /></Inputs>
                <Outputs>
                  <Output Register="hiid.PlatformVersionInfo.runtime_command_map_major" Name="major" />
                  <Output Register="hiid.PlatformVersionInfo.runtime_command_map_minor" Name="minor" />
                  <Output Register="hiid.PlatformVersionInfo.runtime_command_map_revision" Name="revision" />
                </Outputs>
              </Function>
            </Functions>
          </ContentMappingFrame>
        </HIIDMappings>
        """);

    /// <summary>
    /// The HIID reader that makes a version property of its three register values.
    /// </summary>
    public static readonly XElement VersionReader = XElement.Parse("""
        <function xmlns="http://www.syrora.com/Corona" name="ReadVersion" firstStep="make">
          <input xmlns="" slotName="major" valueType="Int" />
          <input xmlns="" slotName="minor" valueType="Int" />
          <input xmlns="" slotName="revision" valueType="Int" />
          <output xmlns="" slotName="hiid_if_var" valueType="Version" />
          <step xmlns="" stepName="make" action="opVersion" targetSlot="hiid_if_var">
            <argument inlet="major" sourceSlot="major" />
            <argument inlet="minor" sourceSlot="minor" />
            <argument inlet="revision" sourceSlot="revision" />
          </step>
        </function>
        """);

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

    /// <summary>
    /// The HIID writers that make the register vector of a version property (major, minor, revision) and of a date
    /// property (year, month, day).
    /// </summary>
    public static readonly XElement VersionVectorWriter = XElement.Parse("""
        <function xmlns="http://www.syrora.com/Corona" name="WriteVersionVector" firstStep="make">
          <input xmlns="" slotName="hiid_if_var" valueType="Version" />
          <output xmlns="" slotName="version" valueType="VectorInt" />
          <step xmlns="" stepName="make" action="opVersionVector" targetSlot="version">
            <argument inlet="version" sourceSlot="hiid_if_var" />
          </step>
        </function>
        """);

    /// <summary>
    /// Pairs with DateReader. FittingPasswordExpiryDate names WriteDate and ReadDate, so an expiry
    /// date passes through the three u16 registers at identity address 33. WithHiid stores 0x07E4
    /// (2020), 1, 1 there.
    /// </summary>
    public static readonly XElement DateWriter = XElement.Parse("""
        <function xmlns="http://www.syrora.com/Corona" name="WriteDate" firstStep="make">
          <input xmlns="" slotName="hiid_if_var" valueType="DateTime" />
          <output xmlns="" slotName="date" valueType="VectorInt" />
          <step xmlns="" stepName="make" action="opDateTimeVector" targetSlot="date">
            <argument inlet="date" sourceSlot="hiid_if_var" />
          </step>
        </function>
        """);

    /// <summary>The wireless names the instrument stores.</summary>
    public const string GapDeviceName = "Stand-in HI";
    /// <summary>
    /// Both names match the Enumeration IDs HiidMappings gives raw value 1 for gap_device_name and
    /// software_revision_string. That is why WithHiid's byte 1 at file 6 addresses 0 and 8 reads
    /// back as these strings.
    /// </summary>
    public const string SoftwareRevision = "1.2.3";

    /// <summary>
    /// The HIID writer that splits a version property into its three register values.
    /// </summary>
    public static readonly XElement VersionWriter = XElement.Parse("""
        <function xmlns="http://www.syrora.com/Corona" name="WriteVersion" firstStep="major">
          <input xmlns="" slotName="hiid_if_var" valueType="Version" />
          <output xmlns="" slotName="major" valueType="Int" />
          <output xmlns="" slotName="minor" valueType="Int" />
          <output xmlns="" slotName="revision" valueType="Int" />
          <step xmlns="" stepName="major" action="opVersionPart" targetSlot="major" nextStep="minor">
            <argument inlet="version" sourceSlot="hiid_if_var" />
            <argument inlet="part" valueType="Int" value="0" />
          </step>
          <step xmlns="" stepName="minor" action="opVersionPart" targetSlot="minor" nextStep="revision">
            <argument inlet="version" sourceSlot="hiid_if_var" />
            <argument inlet="part" valueType="Int" value="1" />
          </step>
          <step xmlns="" stepName="revision" action="opVersionPart" targetSlot="revision">
            <argument inlet="version" sourceSlot="hiid_if_var" />
            <argument inlet="part" valueType="Int" value="2" />
          </step>
        </function>
        """);

    /// <summary>
    /// The versions the instrument reports: release package 1.2.3, runtime memory map 4.1, runtime command map 2.0.
    /// </summary>
    public static readonly Version ReleasePackageVersion = new(1, 2, 3);
    /// <summary>
    /// These three Versions hold the parts of the nine platform bytes WithHiid writes to file 7. A
    /// two-part Version here corresponds to a revision byte of 0 there.
    /// </summary>
    public static readonly Version RuntimeMemoryMapVersion = new(4, 1);
    /// <summary>
    /// Host also hands this to the model fixture as RuntimeCommandMapVersion, next to the runtime
    /// command map itself.
    /// </summary>
    public static readonly Version RuntimeCommandMapVersion = new(2, 0);

    /// <summary>
    /// Stores the HIID on the instrument: version and DIET table in its HIID file, serial in the entry's file.
    /// </summary>
    public static HearingInstrumentDevice WithHiid(this HearingInstrumentDevice instrument, uint serial)
    {
        // Header of the instrument's own HIID file (NvramFileNumber), at offset 50. The major and
        // minor come from HiidVersion so the two cannot drift apart; the next two bytes are
        // written as given.
        instrument.WriteNvramFile(instrument.NvramFileNumber, 50, [(byte)HiidVersion.Major, (byte)HiidVersion.Minor, 0, 5]);
        // Written as one block at offset 56 of the same file. The per-entry writes below go to
        // files 5, 7, 9, 11 and 13, the entry files the class summary names.
        instrument.WriteNvramFile(instrument.NvramFileNumber, 56, [0, 1, 0, 5, 0, 4, 0, 2, 0, 7, 0, 9, 0, 3, 0, 9, 0, 1, 0, 4, 0, 11, 0, 3, 0, 5, 0, 13, 0, 47]);
        // The fitting identity (file 13): product model version 1.0.0, fitting application 3.1.0 (minimum 1.0.0), no PIN
        // code (expired 2020-01-01), no gain reduction, companion serial number, final image 1.0.0; fitted on the left (in
        // the fitting system data, file 12; state Normal and fitting id in the runtime NVRAM); the wireless names (file 6).
        // Brand 2, audiological style RIC, removable speaker.
        instrument.WriteNvramFile(13, 3, [2, 1, 0, 0]);
        // FittingIdentity address 10 is audiological_style and 11 is removable_speaker. Raw 1 and
        // 1 map to RIC and Yes through HiidMappings. The line above put brand at address 3 and the
        // product model version at 4 to 6.
        instrument.WriteNvramFile(13, 10, [1, 1]);
        // Fills fitting_application_version, three u8 registers at address 13 of the identity
        // entry.
        instrument.WriteNvramFile(13, 13, [3, 1, 0]);
        // Traced through the FittingIdentity view: 28 to 30 hold the minimum version, and the 0 at
        // 32 is fitting_password, which maps to "0000". Then 33 to 38 hold three u16 date parts
        // (0x07E4, 1, 1) and 39 holds gain_reduction 0. Next come 40 to 43, the companion serial,
        // serial + 1 reversed into big-endian order on little-endian hardware, so 20264712 for the
        // Host's serial, the value HiidMappings enumerates. Last, 44 to 46 hold
        // final_image_version. Byte 31 lies between registers.
        instrument.WriteNvramFile(13, 28, [1, 0, 0, 0, 0, 0x07, 0xE4, 0, 1, 0, 1, 0, .. BitConverter.GetBytes(serial + 1).Reverse(), 1, 0, 0]);
        // FittedSide sits in the fitting file at address 4055, under
        // hiid_pack.application_staging_xble. Raw 1 maps to Left, the side the feedback tests'
        // device data selects.
        instrument.WriteNvramFile(12, 4055, [1]);
        // gap_device_name is at address 0 and software_revision_string at 8 of file 6, both raw 1.
        // The bytes between stay 0.
        instrument.WriteNvramFile(6, 0, [1, 0, 0, 0, 0, 0, 0, 0, 1]);
        // The model keys: generic model 7, internal instrument model 101, hardware platform 3.
        instrument.WriteNvramFile(11, 0, [7, 101, 3]);
        // Platform entry: bytes 0 to 8 are the nine PlatformVersionInfo registers in the map's
        // order, release package, runtime memory map, then runtime command map. They hold the
        // parts of the three Version fields of this class.
        instrument.WriteNvramFile(7, 0, [1, 2, 3, 4, 1, 0, 2, 0, 0]);
        // Fitting state Incomplete, in the HIID and in the runtime NVRAM (boot scope User).
        instrument.WriteNvramFile(9, 0, [1]);
        // Runtime NVRAM bytes 0 to 21: boot scope User (16) at 0, then FittedHIState 0 (Normal) at
        // 2, then fitting_state 1 at 3. The 16-byte FittingID at 4 is left zero. FittingTests
        // expects GetDeviceDataAsync to be refused on this state.
        instrument.WriteNvramFile(RuntimeNvramFile, 0, [16, 0, 0, 1, .. new byte[18]]);
        // The boot scope records' program cycles and program tables: User UseCase, NonUser ShutDown, Connected LockedStandard
        // (table Standard), Utility LockedUtility (table Utility).
        instrument.WriteNvramFile(16, 0, [2, 41]);
        // Each boot scope record holds its program cycle, then its program table, and its file
        // number equals its boot scope value. The tests expect 5 in this byte after a technical
        // program is set.
        instrument.WriteNvramFile(17, 0, [0, 41]);
        // Connected: cycle 3 on table 41. InSituTests expects RAM 16 and 17 to hold 18 and 3 again
        // after deactivation.
        instrument.WriteNvramFile(18, 0, [3, 41]);
        // Utility: cycle 4 on table 42, the file written below. InSituTests expects 19 and 4 in
        // RAM 16 and 17 while audiometry is active.
        instrument.WriteNvramFile(19, 0, [4, 42]);
        // The program table Standard (41): program cycle UseCase (Program1 to Program3; default Program1); the table
        // Utility (42): program cycle LockedUtility (Program1 to Program3); the programs in the group Common (26); the
        // program records' settings.
        instrument.WriteNvramFile(RuntimeNvramFile, 20, [26, 26, 26]);
        // Runtime bytes 32 to 38. The record numbers 24, 25 and 28 among them are the files whose
        // first byte is set below.
        instrument.WriteNvramFile(RuntimeNvramFile, 32, [24, 25, 24, 2, 0, 0, 28]);
        // Table Utility in file 42, the number the Utility record in file 19 names. It lists
        // records 24, 25 and 28, with 28 twice.
        instrument.WriteNvramFile(42, 0, [4, 1, 24, 25, 28, 28]);
        // Each record's first byte is the setting that lands in RAM 21 when its program is
        // activated. For Program1 that is 11, the value RAM 21 already holds below, so the
        // unknown-program tests find 11 unchanged.
        instrument.WriteNvramFile(24, 0, [11]);
        // Program2's record: FittingTests expects 12 in RAM 21 after SetProgramAsync with P2.
        instrument.WriteNvramFile(25, 0, [12]);
        // Record 28 gets 13, a third distinct value, so each record can be told apart by RAM 21.
        instrument.WriteNvramFile(28, 0, [13]);
        // Running program: P1 (boot scope User, program cycle UseCase, Program1 in Common, program table Standard); the
        // application boots the boot scope record named when it enters the controlled state; its current slot (1-based).
        instrument.BootScopePointerAddress = 16;
        // With the pointer at 16 set above, RAM 16 holds the boot scope and RAM 17 the boot
        // vector, which the next writes fill.
        instrument.BootVectorAddress = 17;
        // RAM 38 is the current slot, 1-based, so 1 is P1, the program GetProgramAsync is expected
        // to report before any change.
        instrument.WriteRam([1, 2], 38, [1]);
        // RAM 16 to 18 hold boot scope 16, program cycle 2 and table 41, matching the User record
        // in file 16.
        instrument.WriteRam([1, 2], 16, [16, 2, 41]);
        // RAM 20 to 23 hold group Common (26), then at 21 Program1's setting 11 from record 24,
        // then two bytes as given.
        instrument.WriteRam([1, 2], 20, [26, 11, 2, 0]);
        // RAM 26 to 29 hold record numbers 24, 25, 28 and 24, naming the record files written
        // above.
        instrument.WriteRam([1, 2], 26, [24, 25, 28, 24]);
        // The application keeps the serial number with its format (8 digits) in the top bit; its resident copy in file 6.
        instrument.SerialNumber = unchecked((int)(serial | 0x80000000));
        // resident_serial_number reads four bytes at file 6 address 16. Reverse puts
        // BitConverter's little-endian bytes into the big-endian order the map declares, so this
        // copy carries the format bit like SerialNumber.
        instrument.WriteNvramFile(6, 16, BitConverter.GetBytes(instrument.SerialNumber).Reverse().ToArray());
        // SerialNumbers.serial_number is one big-endian u32 at address 0 of the housing entry.
        // Built by shifts from the plain serial, it stores the number without the format bit, e.g.
        // 20264711, which HiidMappings enumerates.
        instrument.WriteNvramFile(5, 0, [(byte)(serial >> 24), (byte)(serial >> 16), (byte)(serial >> 8), (byte)serial]);
        // Returns the same instance so Host can chain this call onto the constructor.
        return instrument;
    }

    /// <summary>
    /// Makes the instrument a new one (fitting state New in the HIID and in the runtime NVRAM): on connect the chip
    /// service takes its settings to be the production defaults.
    /// </summary>
    public static HearingInstrumentDevice AsNew(this HearingInstrumentDevice instrument)
    {
        // File 9 address 0 is the HIID fitting state. 0 maps to New, replacing the 1 (Incomplete)
        // WithHiid wrote.
        instrument.WriteNvramFile(9, 0, [0]);
        // The memory map places fitting_state at address 3 of its runtime location, so this byte
        // must change too or the HIID read would still give Incomplete.
        instrument.WriteNvramFile(RuntimeNvramFile, 3, [0]);
        // Returns the instance for chaining. It must run after WithHiid, which writes Incomplete
        // to both places.
        return instrument;
    }
}
