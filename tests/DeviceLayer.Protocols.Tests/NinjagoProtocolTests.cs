using HearingInstrument.StandIn;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.Ninjago.Logical;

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

        var protocol = new ProgrammingProtocolFactory(medium, null, null, "PIF2", ConnectionId, medium.Port).Create();
        var identification = await protocol.IdentifyAsync();
        Assert.Equal(instrument.NvramFileNumber, identification["NvramFileNumber"]);
        await protocol.InitializeAsync();
        await protocol.InitializeCommunicationParametersAsync();

        byte[] routeBytes = { 0x01, 0x02 };
        var locator = new Locator { Kind = LocatorType.RamNoc, Route = new Route(routeBytes) };
        var written = new byte[] { 0x10, 0x20, 0x30, 0x40, 0x50, 0x60, 0x70, 0x80 };
        var writeBlock = new PhysicalMemoryBlock(locator, 0x100, written.Length, 1);
        writeBlock.InitializeDataBuffer(written);
        var toWrite = new PhysicalMemoryCollection();
        toWrite.AddBlock(writeBlock);

        await protocol.WriteAsync(toWrite, null, CancellationToken.None, getNextTransactionId: null);

        Assert.Equal(written, instrument.ReadRam(routeBytes, 0x100, written.Length));

        instrument.WriteRam(routeBytes, 0x200, new byte[] { 0xCA, 0xFE, 0xBA, 0xBE });
        var toRead = new PhysicalMemoryCollection();
        toRead.AddBlock(locator, 0x200, 4, 1);

        await protocol.ReadAsync(toRead, null, getNextTransactionId: null);

        var readBlock = toRead.GetMemoryBlock(locator, 0x200, 4);
        Assert.Equal(new byte[] { 0xCA, 0xFE, 0xBA, 0xBE }, readBlock.Cells.Select(c => c.Value).ToArray());
    }
}
