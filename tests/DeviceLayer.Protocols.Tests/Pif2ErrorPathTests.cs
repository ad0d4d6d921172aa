using HearingInstrument.StandIn;
using ErrorId = Syrora.MpHal.Ninjago.ErrorId;
using Syrora.MpHal.Ninjago.Protocol;
using Syrora.MpHal.Ninjago.Protocol.PIF2;

namespace DeviceLayer.Protocols.Tests;

public class Pif2ErrorPathTests
{
    [Theory]
    [InlineData(true, LayerCode.Medium, ErrorId.InstrumentCrcError)]
    [InlineData(false, LayerCode.Pif2Transport, ErrorId.InstrumentCommunicationFailed)]
    public async Task Pif2_identification_fails_on_a_reply_crc_error_or_a_link_error_status(bool corruptReply, LayerCode layer, ErrorId errorId)
    {
        var instrument = new HearingInstrumentDevice();
        // A faulty wire: one bit of the reply, or of the request's header CRC, flips on the way.
        var medium = new HearingInstrumentMediumService(instrument) { Fault = corruptReply ? WireFault.Reply : WireFault.RequestHeaderCrc };
        // The medium is opened and connected before the protocol is built on it, and the protocol
        // uses the port the medium reports.
        await medium.OpenAsync("c", "stand-in");
        await medium.ConnectAsync("c", medium.Port);
        var protocol = new Pif2Protocol(medium, "c", medium.Port);

        var results = await protocol.ExecuteAsync(new OperationPif2Identification());

        // The identification is the only operation run, so its result is the first entry.
        Assert.False(results[0].Result.Success);
        Assert.Equal(layer, results[0].Result.LayerCode);
        Assert.Equal(errorId, results[0].Result.ErrorId);
    }
}
