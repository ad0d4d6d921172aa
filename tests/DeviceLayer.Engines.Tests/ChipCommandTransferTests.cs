/*
 * Checks that chip commands wrapped in a HalFunctionPackage survive serialization and
 * deserialization through HalDataSerializer. Each serializer takes its version from a provider set
 * to the version a session negotiated. Each test serializes and deserializes with serializers at
 * the same negotiated version, then asserts that the concrete command type and selected fields
 * come back. At 23.4, the serialized text must name the first DTO version of the HI command.
 */
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.RemoteAssistance;
using Syrora.MpHal.ChipService.RemoteAssistance.Serialization;
using Syrora.MpHal.HardwareAbstractionInterfaces;

namespace DeviceLayer.Engines.Tests;

public class ChipCommandTransferTests
{
    /// <summary>The fitting software's negotiated-version provider (227) after its session negotiated the given version.</summary>
    private static IRemoteNegotiatedVersionProvider NegotiatedVersion(Version version)
    {
        // A new provider per call, so each serializer sees only the version given here.
        var provider = new Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.HalRemoteNegotiatedVersionProvider();
        provider.SetNegotiatedVersion(version);
        return provider;
    }

    /// <summary>
    /// The command is the package's only argument, which is why each test unwraps it with
    /// Assert.Single.
    /// </summary>
    private static HalFunctionPackage Package(ChipCommand command) => new()
    {
        Name = "ExecuteChipCommandsAsync",
        Port = "Left",
        Arguments = [new ChipCommandFunctionArgument { Value = command }],
    };

    [Fact]
    public void Chip_command_package_travels_to_a_remote_peer_and_back()
    {
        var serializer = new HalDataSerializer(NegotiatedVersion(new Version(24, 2)));
        var command = new ChipParameterChipCommand
        {
            Action = MemoryAction.Write,
            Destination = MemoryDestination.Both,
            Persistence = PersistenceOptions.NonVolatile,
            Slot = Syrora.MpHal.ChipService.ProgramSlot.P2,
            ChipParameters = [new ChipParameter { Path = "Led.LedControl", ParameterType = "Control", Value = 1, Format = ValueFormat.Primitive }],
        };

        // The same serializer at 24.2 performs both directions.
        var received = serializer.Deserialize<HalFunctionPackage>(serializer.Serialize(Package(command)));

        var argument = Assert.IsType<ChipCommandFunctionArgument>(Assert.Single(received.Arguments));
        var copy = Assert.IsType<ChipParameterChipCommand>(argument.Value);
        // Compares action, destination and slot in a single tuple assert; Persistence and the
        // parameter value are not checked.
        Assert.Equal((MemoryAction.Write, MemoryDestination.Both, Syrora.MpHal.ChipService.ProgramSlot.P2), (copy.Action, copy.Destination, copy.Slot));
        var parameter = Assert.Single(copy.ChipParameters);
        Assert.Equal(("Led.LedControl", "Control"), (parameter.Path, parameter.ParameterType));
        Assert.Equal("Left", received.Port);
    }

    [Fact]
    public void Older_peer_gets_the_first_version_of_an_hi_command()
    {
        var command = new HIChipCommand(false, true) { CommandName = "session.open_session", Input = new Dictionary<string, object> { ["session_type"] = 3 } };

        // Writer and reader are separate instances, both at 23.4, so the round trip also passes
        // through the older format.
        var json = new HalDataSerializer(NegotiatedVersion(new Version(23, 4))).Serialize(Package(command));
        var received = new HalDataSerializer(NegotiatedVersion(new Version(23, 4))).Deserialize<HalFunctionPackage>(json);

        Assert.Contains("HIChipCommandDTOv1", json);
        var copy = Assert.IsType<HIChipCommand>(((ChipCommandFunctionArgument)Assert.Single(received.Arguments)).Value);
        Assert.Equal("session.open_session", copy.CommandName);
    }

    [Fact]
    public void Command_without_fields_travels_to_a_remote_peer_and_back()
    {
        var serializer = new HalDataSerializer(NegotiatedVersion(new Version(24, 2)));

        // A command with no fields has to come back as the same concrete type.
        var received = serializer.Deserialize<HalFunctionPackage>(serializer.Serialize(Package(new ControlledStateTimeoutChipCommand())));

        Assert.IsType<ControlledStateTimeoutChipCommand>(((ChipCommandFunctionArgument)Assert.Single(received.Arguments)).Value);
    }

    [Fact]
    public void Text_list_of_an_hi_command_keeps_its_colons_on_the_way_to_a_remote_peer()
    {
        var serializer = new HalDataSerializer(NegotiatedVersion(new Version(24, 2)));
        // The labels contain a colon and a leading minus sign, the characters this round trip must
        // keep intact.
        var command = new HIChipCommand(false, true) { CommandName = "session.open_session", Input = new Dictionary<string, object> { ["labels"] = new[] { "Program 1: Quiet", "-3 dB" } } };

        var received = serializer.Deserialize<HalFunctionPackage>(serializer.Serialize(Package(command)));

        var copy = Assert.IsType<HIChipCommand>(((ChipCommandFunctionArgument)Assert.Single(received.Arguments)).Value);
        // Expects both labels back unchanged and in their original order.
        Assert.Equal(new[] { "Program 1: Quiet", "-3 dB" }, copy.Input["labels"]);
    }
}
