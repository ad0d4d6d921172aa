using System.Reflection;
using HearingInstrument.StandIn;
using Syrora.MpHal.MediumService;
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
        var inner = new HearingInstrumentMediumService(instrument);
        await inner.OpenAsync("c", "stand-in");
        await inner.ConnectAsync("c", inner.Port);
        var medium = DispatchProxy.Create<IMediumService, CorruptingMedium>();
        ((CorruptingMedium)(object)medium).Inner = inner;
        ((CorruptingMedium)(object)medium).CorruptReply = corruptReply;
        var protocol = new Pif2Protocol(medium, "c", inner.Port);

        var results = await protocol.ExecuteAsync(new OperationPif2Identification());

        Assert.False(results[0].Result.Success);
        Assert.Equal(layer, results[0].Result.LayerCode);
        Assert.Equal(errorId, results[0].Result.ErrorId);
    }

    /// <summary>Flips one bit of the reply, or of the request's header CRC, on the way.</summary>
    public class CorruptingMedium : DispatchProxy
    {
        public IMediumService Inner { get; set; }

        public bool CorruptReply { get; set; }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            if (targetMethod.Name != nameof(IMediumService.SendReceiveAsync))
            {
                return targetMethod.Invoke(Inner, args);
            }

            var request = (byte[])((byte[])args[2]).Clone();
            if (!CorruptReply)
            {
                request[4] ^= 0x01;
            }

            var response = Inner.SendReceiveAsync((string)args[0], (string)args[1], request, (int)args[3]).Result;
            if (CorruptReply)
            {
                response.Data[0] ^= 0x01;
            }

            return Task.FromResult(response);
        }
    }
}
