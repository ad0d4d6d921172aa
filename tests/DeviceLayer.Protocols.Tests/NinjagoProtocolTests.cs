using System.Xml.Linq;
using HearingInstrument.StandIn;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Logical.Hiid;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace DeviceLayer.Protocols.Tests;

public class NinjagoProtocolTests
{
    private const string ConnectionId = "connection";

    [Fact]
    public async Task Aurora_over_pif2_writes_and_reads_instrument_ram()
    {
        var instrument = new HearingInstrumentDevice();
        var medium = new HearingInstrumentMediumService(instrument);
        await medium.OpenAsync(ConnectionId, "stand-in");
        Assert.True(await medium.ConnectAsync(ConnectionId, medium.Port));

        // The two null arguments are passed through to the factory as they stand.
        var protocol = new ProgrammingProtocolFactory(medium, null, null, "PIF2", ConnectionId, medium.Port).Create();
        var identification = await protocol.IdentifyAsync();
        Assert.Equal(instrument.NvramFileNumber, identification["NvramFileNumber"]);
        await protocol.InitializeAsync();
        await protocol.InitializeCommunicationParametersAsync();

        byte[] routeBytes = { 0x01, 0x02 };
        // RamNoc reaches RAM over the route 01 02, the same route bytes used to inspect the device
        // directly.
        var locator = new Locator { Kind = LocatorType.RamNoc, Route = new Route(routeBytes) };
        var written = new byte[] { 0x10, 0x20, 0x30, 0x40, 0x50, 0x60, 0x70, 0x80 };
        // Eight bytes at address 0x100, with a group size of 1.
        var writeBlock = new PhysicalMemoryBlock(locator, 0x100, written.Length, 1);
        writeBlock.InitializeDataBuffer(written);
        var toWrite = new PhysicalMemoryCollection();
        toWrite.AddBlock(writeBlock);

        await protocol.WriteAsync(toWrite, null, CancellationToken.None, getNextTransactionId: null);

        Assert.Equal(written, instrument.ReadRam(routeBytes, 0x100, written.Length));

        // Written straight into the device, bypassing the protocol, so that the read below must
        // fetch it.
        instrument.WriteRam(routeBytes, 0x200, new byte[] { 0xCA, 0xFE, 0xBA, 0xBE });
        var toRead = new PhysicalMemoryCollection();
        toRead.AddBlock(locator, 0x200, 4, 1);

        await protocol.ReadAsync(toRead, null, getNextTransactionId: null);

        var readBlock = toRead.GetMemoryBlock(locator, 0x200, 4);
        Assert.Equal(new byte[] { 0xCA, 0xFE, 0xBA, 0xBE }, readBlock.Cells.Select(c => c.Value).ToArray());
    }

    [Fact]
    public async Task Device_info_table_is_read_again_after_a_failed_first_read()
    {
        var instrument = new HearingInstrumentDevice();
        var medium = new HearingInstrumentMediumService(instrument);
        await medium.OpenAsync(ConnectionId, "stand-in");
        Assert.True(await medium.ConnectAsync(ConnectionId, medium.Port));
        var protocol = new ProgrammingProtocolFactory(medium, null, null, "PIF2", ConnectionId, medium.Port).Create();
        await protocol.IdentifyAsync();
        await protocol.InitializeAsync();
        await protocol.InitializeCommunicationParametersAsync();

        // HIID version 1.0 with one device info entry: diet key 3 in file 7.
        instrument.WriteNvramFile(instrument.NvramFileNumber, 50, new byte[] { 1, 0, 0, 1, 0, 0, 0, 3, 0, 7, 0, 16 });
        var accessor = new NvramHiidAccessor(protocol, instrument.NvramFileNumber);
        await accessor.GetHiidVersionAsync();

        // With reply faults on, the medium spoils replies, so the first device-info read fails.
        // Faults are turned off again before the retry.
        medium.Fault = WireFault.Reply;
        await Assert.ThrowsAnyAsync<Exception>(() => accessor.ResolveDietEntriesAsync(Array.Empty<IVariable>()));
        medium.Fault = WireFault.None;

        var memoryMap = XDocument.Parse("""
            <memoryMap name="test" version="1.0">
              <pools>
                <pool name="p">
                  <varInfos>
                    <varInfo name="u16">
                      <primitive wl="16" iwl="16" ewl="0" sign="tc" />
                      <storage endian="big" />
                    </varInfo>
                  </varInfos>
                  <convInfos>
                    <convInfo name="same">
                      <converter prim2conv="x" conv2prim="x" />
                    </convInfo>
                  </convInfos>
                  <locInfos>
                    <locInfo name="diet">
                      <locator kind="nvram_diet" index="3" />
                    </locInfo>
                  </locInfos>
                </pool>
              </pools>
              <views>
                <view name="hiid">
                  <variables>
                    <variable name="id" kind="primitive" varInfo="#p.u16" convInfo="#p.same" locInfo="#p.diet" address="0" extent="16" dimensions="" distances="" extents="" prototype="" />
                  </variables>
                </view>
              </views>
            </memoryMap>
            """);
        var id = new MemoryMapManager(memoryMap).CreateMemoryMapContainer().SelectVariable("hiid.id");
        // This second resolve succeeds, so the failed read was not kept as a result.
        await accessor.ResolveDietEntriesAsync(new[] { id });

        // A value is set so that the transfer produces a block whose locator can be inspected.
        id.SetPrimValue(1.0);
        // Diet index 3 resolves to file 7, as the entry written to NVRAM says.
        Assert.Equal(7, id.TransferLogicalToPhysical(true).Single().Locator.FileIndex);
    }

    [Fact]
    public async Task Failed_give_credit_write_returns_no_client_credits()
    {
        var instrument = new HearingInstrumentDevice();
        var medium = new HearingInstrumentMediumService(instrument);
        await medium.OpenAsync(ConnectionId, "stand-in");
        Assert.True(await medium.ConnectAsync(ConnectionId, medium.Port));
        // An empty first UTL input characteristic gives the channel a target. The Writing handler
        // next makes every GATT write throw.
        instrument.Gatt.SetCharacteristic(UtlServiceCharacteristic.Service, UtlServiceCharacteristic.Inputs[0], Array.Empty<byte>());
        instrument.Gatt.Writing += (_, _, _) => throw new InvalidOperationException("The link dropped.");

        var configuration = new UtlServiceConfigurationProvider();
        var credits = new BluetoothLECreditStore(configuration);
        // Two credits are taken, leaving MaxClientCredits - 2 available.
        credits.TryDecrementAvailableClientCredits();
        credits.TryDecrementAvailableClientCredits();
        var sequencer = new GattAdaptationSequencer();
        using var channel = new UtlGattChannel(medium.Gatt, ConnectionId, medium.Port, sequencer, TimeSpan.FromSeconds(5), configuration);
        using var handler = new OutgoingGattPduMessageHandler(0, configuration, credits, sequencer, channel, TimeSpan.FromSeconds(5));

        await Assert.ThrowsAsync<InvalidOperationException>(() => handler.SendGiveCreditAsync(CancellationToken.None));

        // The failed give-credit write left the count at MaxClientCredits - 2; no credits were
        // returned.
        Assert.Equal(configuration.MaxClientCredits - 2, credits.AvailableClientCredits);
    }
}
