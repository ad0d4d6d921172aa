/*
 * Tests chip commands built from an XML command map by HICommandEventFactory. A command is named
 * provider.protocol, or by the bare protocol name when no provider encloses it. Its encoder and
 * decoder are chains of steps: each starts at firstStep and follows nextStep. Encoding puts the
 * input slots into request bytes, and decoding fills the output slots from the response. The tests
 * check a fixed-width integer followed by CBOR, a trailing string, and a check command linked
 * through checkcode.
 */
using System.Xml.Linq;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;

namespace DeviceLayer.Protocols.Tests;

public class MetaxChipCommandTests
{
    /// <summary>
    /// In the putDataInt and getDataInt steps, the constant argument 8 is the width in bits; the
    /// source or target slot names the value. The CBOR steps take the rest of the data.
    /// </summary>
    private const string CommandMap = """
        <contract>
          <service serviceId="0x20">
            <provider name="fitting">
              <protocol name="set_gain">
                <opcode value="0x21" />
                <input slotName="gain" valueType="Int" />
                <input slotName="settings" valueType="CBORBinary" />
                <output slotName="status" valueType="Int" />
                <output slotName="state" valueType="CBORBinary" />
                <encoder firstStep="gain">
                  <step stepName="gain" action="putDataInt" nextStep="settings">
                    <argument value="8" valueType="Int" />
                    <argument sourceSlot="gain" />
                  </step>
                  <step stepName="settings" action="putDataCBORBinary">
                    <argument sourceSlot="settings" />
                  </step>
                </encoder>
                <decoder firstStep="status">
                  <step stepName="status" action="getDataInt" targetSlot="status" nextStep="state">
                    <argument value="8" valueType="Int" />
                  </step>
                  <step stepName="state" action="getDataCBORBinary" targetSlot="state" />
                </decoder>
              </protocol>
            </provider>
          </service>
        </contract>
        """;

    [Fact]
    public void Chip_command_encodes_its_inputs_and_decodes_a_cbor_response()
    {
        var factory = new HICommandEventFactory(XDocument.Parse(CommandMap));
        var command = (IInternalHICommand)factory.CreateCommand("fitting.set_gain");
        // 0x15 fits in 8 bits and becomes the first request byte.
        command.SetInput("gain", 0x15);
        command.SetInput("settings", new Dictionary<string, object> { ["level"] = 3 });

        // Encoding runs the encoder steps in order: first gain, then settings.
        byte[] request = command.EncodeRequest();

        // 8-bit gain, then the CBOR map {"level": 3}.
        Assert.Equal(new byte[] { 0x15, 0xA1, 0x65, (byte)'l', (byte)'e', (byte)'v', (byte)'e', (byte)'l', 0x03 }, request);

        // status 0, then {"mode": "quiet", "steps": [1, 2]}
        byte[] response = { 0x00, 0xA2, 0x64, (byte)'m', (byte)'o', (byte)'d', (byte)'e', 0x65, (byte)'q', (byte)'u', (byte)'i', (byte)'e', (byte)'t',
                            0x65, (byte)'s', (byte)'t', (byte)'e', (byte)'p', (byte)'s', 0x82, 0x01, 0x02 };
        // 0x00 is read as the 8-bit status. The rest is CBOR: 0xA2 is a map of two pairs, 0x64 and
        // 0x65 are texts of 4 and 5 bytes, and 0x82 is an array of two.
        command.DecodeResponse(response);

        Assert.Equal(0, command.GetResult<int>("status"));
        var state = (IReadOnlyDictionary<string, object>)command.Output["state"];
        Assert.Equal("quiet", state["mode"]);
        // CBOR unsigned integers decode as uint, hence 1u and 2u.
        Assert.Equal(new object[] { 1u, 2u }, (object[])state["steps"]);
    }

    private const string NameCommandMap = """
        <contract>
          <service serviceId="0x20">
            <provider name="info">
              <protocol name="get_name">
                <opcode value="0x30" />
                <output slotName="status" valueType="Int" />
                <output slotName="name" valueType="String" />
                <decoder firstStep="status">
                  <step stepName="status" action="getDataInt" targetSlot="status" nextStep="name">
                    <argument value="8" valueType="Int" />
                  </step>
                  <step stepName="name" action="getDataString" targetSlot="name" />
                </decoder>
              </protocol>
            </provider>
          </service>
        </contract>
        """;

    [Fact]
    public void Chip_command_decodes_a_string_that_follows_the_status()
    {
        var factory = new HICommandEventFactory(XDocument.Parse(NameCommandMap));
        var command = (IInternalHICommand)factory.CreateCommand("info.get_name");

        // After the status byte, "Left" is followed by a 0x00 terminator, which the decoded string
        // does not contain.
        command.DecodeResponse(new byte[] { 0x00, (byte)'L', (byte)'e', (byte)'f', (byte)'t', 0x00 });

        Assert.Equal(0, command.GetResult<int>("status"));
        Assert.Equal("Left", command.GetResult<string>("name"));
    }

    /// <summary>
    /// These protocols sit directly under the service with no provider. The store opcode's
    /// checkcode names read_status, its status outlet and the value 0.
    /// </summary>
    private const string ServiceLevelCommandMap = """
        <contract>
          <service serviceId="0x21">
            <protocol name="read_status">
              <opcode value="0x40" />
              <output slotName="status" valueType="Int" />
              <decoder firstStep="status">
                <step stepName="status" action="getDataInt" targetSlot="status">
                  <argument value="8" valueType="Int" />
                </step>
              </decoder>
            </protocol>
            <protocol name="store">
              <opcode value="0x41">
                <checkcode protocolTask="read_status" outlet="status" value="0" />
              </opcode>
            </protocol>
          </service>
        </contract>
        """;

    [Fact]
    public void Command_outside_a_provider_is_linked_to_its_check_command()
    {
        var factory = new HICommandEventFactory(XDocument.Parse(ServiceLevelCommandMap));

        // Without a provider, the command is created by its bare name, and the checkcode links
        // read_status as its CheckCommand.
        Assert.NotNull(((IInternalHICommand)factory.CreateCommand("store")).CheckCommand);
    }
}
