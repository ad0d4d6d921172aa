/*
 * Checks that device data set through the fitting manager is written to the simulated instrument's
 * NVRAM, survives a disconnect and reconnect, and is read back, including a production register at
 * its maximum. Model patches the test instrument model with the HIID mappings, memory map entries,
 * production register map and transformations the write looks up, and Data builds a matching
 * DeviceData. Both tests keep the same order: set, flush, disconnect so the background persistence
 * finishes, connect again, then read.
 */
using System.Xml.Linq;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.FittingManager;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.HIConnectionManager;

namespace DeviceLayer.Managers.Tests;

public class DeviceDataTests
{
    [Fact]
    public async Task Device_data_is_written_persisted_and_read_back_in_the_next_session()
    {
        var host = new Host(model: Model);
        host.Device.AsNew();
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);
        var fitting = host.Get<IFittingManager>();
        var data = Data();

        await fitting.SetDeviceDataAsync("session", port, data);
        await fitting.FlushDeviceDataAsync("session", port, FlushDeviceDataPersistanceOption.None);
        // The NVRAM part is persisted in the background; disconnecting finishes it. The next connect reads it back.
        var connectionManager = host.Get<IHIConnectionManager>();
        await connectionManager.DisconnectAsync("session", port);
        await connectionManager.ConnectAsync("session", port, "20264711", ConnectionOption.Exclusive);
        var read = await fitting.GetDeviceDataAsync("session", port, data.HipcConfiguration);

        // NVRAM file 12: the serialized device data (fitting id first) with its size, and the acoustics from the HIPC
        // configuration (ear piece A, hook B, vent A, tubing B, fitting level A).
        var file = host.Device.ReadNvramFile(12, 0, 4056);
        // The 16 bytes of the Guid, in ToByteArray order, start at offset 12.
        Assert.Equal(data.FittingId.ToByteArray(), file[12..28]);
        // Byte 7 must exceed 28, the offset where the fitting id ends.
        Assert.True(file[7] > 28);
        // The last six bytes of the range read hold the acoustics in the order this assert lists.
        Assert.Equal(new byte[] { 1, 2, 1, 2, 1, 1 }, file[4050..4056]);
        // The fitting is completed (runtime NVRAM fitting state 2) and the device data read back.
        Assert.Equal(2, host.Device.ReadNvramFile(InstrumentModel.RuntimeNvramFile, 3, 1)[0]);
        // The round-tripped fitting id and business data must equal what was set.
        Assert.Equal(data.FittingId, read.FittingId);
        Assert.Equal(data.BusinessData, read.BusinessData);
    }

    [Fact]
    public async Task Production_register_at_the_top_of_its_range_is_read_back_in_the_next_session()
    {
        // The test's own production register map replaces the empty one, because it is assigned
        // after Model(m) runs.
        var host = new Host(model: m =>
        {
            Model(m);
            // Level is an Int limited to 0 through 8; the value 8 used below sits exactly at
            // MaxValue.
            m.ProdRegsMap = XElement.Parse("""
                <ProdRegsMap xmlns="http://www.hearing-vendor.example/Impact" Version="1.0" SchemaVersion="1.0">
                  <RestrictedVariableTypes xmlns=""><VariableType Type="Int" /></RestrictedVariableTypes>
                  <ProdRegsScopes xmlns=""><ProdRegsScope Name="General" /></ProdRegsScopes>
                  <Units xmlns="">
                    <Unit Name="Led" ProdRegsScope="General">
                      <Properties><Property Name="Level" Type="Int" MinValue="0" MaxValue="8" /></Properties>
                    </Unit>
                  </Units>
                  <ProdRegsProgramSlots xmlns="" /><ProgramTemplateGroups xmlns="" /><ProdRegsProgramProperties xmlns="" />
                </ProdRegsMap>
                """);
        });
        host.Device.AsNew();
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);
        var fitting = host.Get<IFittingManager>();
        var data = Data();
        // This Units list replaces the empty one Data creates.
        data.ProdRegs.Units = [new Unit("Led") { Properties = new Dictionary<string, object> { ["Level"] = 8 } }];

        await fitting.SetDeviceDataAsync("session", port, data);
        await fitting.FlushDeviceDataAsync("session", port, FlushDeviceDataPersistanceOption.None);
        var connectionManager = host.Get<IHIConnectionManager>();
        await connectionManager.DisconnectAsync("session", port);
        await connectionManager.ConnectAsync("session", port, "20264711", ConnectionOption.Exclusive);
        var read = await fitting.GetDeviceDataAsync("session", port, data.HipcConfiguration);

        // Convert.ToInt32 keeps the check independent of which numeric type the read returns
        // boxed.
        Assert.Equal(8, Convert.ToInt32(Assert.Single(read.ProdRegs.Units).Properties["Level"]));
    }

    /// <summary>
    /// The instrument model with what the device-data write needs.
    /// </summary>
    internal static void Model(DeviceLayer.Engines.Tests.ModelFixture m)
    {
        // The chip service writes the fitted side and the fitting id by their runtime names.
        var map = new XElement(InstrumentModel.HiidMappings);
        // Single throws unless exactly one Variable links to FittedSide, so a changed mapping set
        // fails here rather than later in the write.
        map.Descendants("Variable").Single(v => (string)v.Attribute("LinkValue") == "FittedSide").SetAttributeValue("Register", "hiid_pack.application_staging_xble.FittedSide");
        map.Descendants("Variable").Single(v => (string)v.Attribute("LinkValue") == "FittingID").SetAttributeValue("Register", "hiid_pack.application_staging_xble.FittingID");
        m.HiidMappings = map;
        // The runtime memory map holds the HIID's fitting identity and wireless names where the HIID keeps them (NVRAM
        // files 13 and 6): the device-data write names them.
        var pool = m.RuntimeMemoryMap.Element("pools").Element("pool");
        pool.Element("locInfos").Add(
            XElement.Parse("""<locInfo name="identity"><locator kind="nvram_fs" index="13" /></locInfo>"""),
            XElement.Parse("""<locInfo name="wireless"><locator kind="nvram_fs" index="6" /></locInfo>"""));
        var hiidViews = InstrumentModel.HiidMemoryMap.Element("views").Elements("view");
        // The FittingIdentity view is copied from the HIID memory map's hiid view into the runtime
        // map's hiid view; new XElement makes a deep copy, so the HIID map keeps its own element.
        m.RuntimeMemoryMap.Element("views").Elements("view").Single(v => (string)v.Attribute("name") == "hiid").Element("views").Add(
            new XElement(hiidViews.Single(v => (string)v.Attribute("name") == "hiid").Element("views").Elements("view").Single(v => (string)v.Attribute("name") == "FittingIdentity")));
        // The whole aufw_pack view is copied into the runtime map's top-level views.
        m.RuntimeMemoryMap.Element("views").Add(new XElement(hiidViews.Single(v => (string)v.Attribute("name") == "aufw_pack")));
        // No units are declared here; a test that needs production registers assigns its own map
        // after calling Model.
        m.ProdRegsMap = XElement.Parse("""
            <ProdRegsMap xmlns="http://www.hearing-vendor.example/Impact" Version="1.0" SchemaVersion="1.0">
              <RestrictedVariableTypes xmlns="" /><ProdRegsScopes xmlns=""><ProdRegsScope Name="General" /></ProdRegsScopes><Units xmlns="" />
              <ProdRegsProgramSlots xmlns="" /><ProgramTemplateGroups xmlns="" /><ProdRegsProgramProperties xmlns="" />
            </ProdRegsMap>
            """);
        // An empty transformation package: no parts and an empty scope translation table.
        m.ProdRegsTransformations = new ProdRegsTransformationsPackage
        {
            PackageVersion = new Version(4, 0),
            ScopeTranslation = new XElement("ProdRegsProgramSlot2RecordTable"),
            TransformationParts = [],
        };
        m.DefaultProductionEffects = new XElement("DefaultProductionEffects");
    }

    /// <summary>
    /// Device data of a fitting of the test instrument.
    /// </summary>
    internal static DeviceData Data() =>
        new()
        {
            FittingId = Guid.NewGuid(),
            // The HIPC configuration names the model, its release package and its acoustics.
            HipcConfiguration = new Dictionary<string, object>
            {
                ["GenericModel"] = "HIPC.GenericModel.GM7",
                ["InternalInstrumentModel"] = "HIPC.InternalInstrumentModel.Alpha",
                ["HardwarePlatform"] = "HIPC.HardwarePlatform.HP1",
                ["ReleasePackageVersion"] = InstrumentModel.ReleasePackageVersion,
                ["EarPiece"] = "HIPC.EarPiece.A",
                ["Hook"] = "HIPC.Hook.B",
                ["Vent"] = "HIPC.Vent.A",
                ["Tubing"] = "HIPC.Tubing.B",
                ["FittingLevelAcoustics"] = "HIPC.FittingLevelAcoustics.A",
            },
            HiidSelection = new HiidData { Version = InstrumentModel.HiidVersion, Properties = new Dictionary<string, object>
            {
                ["HIID.ApplicationStagingInfo.FittedSide"] = "Left",
                ["HIID.ApplicationStagingInfo.FittingPassword"] = "0000",
                ["HIID.ApplicationStagingInfo.FittingPasswordExpiryDate"] = new DateTime(2027, 1, 1),
                ["HIID.EIMProductModelKey.GainReduction"] = 0,
                ["HIID.SerialNumbers.companion_serial_number"] = "20264712",
                ["HIID.ApplicationStagingInfo.FittingApplicationMinimumVersion"] = new Version(1, 0, 0),
                ["HIID.Wireless.gap_device_name"] = InstrumentModel.GapDeviceName,
                ["HIID.SerialNumbers.this_device_companion_id"] = "1",
                ["HIID.SerialNumbers.other_device_companion_id"] = "2",
            } },
            ProdRegs = new ProdRegs { Units = [], Programs = [] },
            BusinessData = [1, 2, 3],
        };
}
