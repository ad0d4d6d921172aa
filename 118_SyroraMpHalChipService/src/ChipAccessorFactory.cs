using System.Threading.Tasks;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MetaxRuntimeModel.Cbor;
using Syrora.MpHal.Ninjago.DetectionHelper;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Logical.Interceptor;
using Syrora.MpHal.Ninjago.Protocol.PIF2;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Creates the chip accessors of a port: the core accessor speaks the protocol the medium reports
/// in its "Protocol" property, in the programming protocol generation the instrument reports on a
/// wired link, and the memory accessor adds the memory-map operations on top.
/// </summary>
internal sealed class ChipAccessorFactory : IChipAccessorFactory
{
    private const string ProtocolProperty = "Protocol";

    private readonly IHiidFactory hiidFactory;

    /// <summary>
    /// The interceptors that keep a memory accessor's cache in line with the commands run on the instrument, and those
    /// that decode the detect information the detect-info commands answer.
    /// </summary>
    private readonly IHICommandInterceptorProvider interceptorProvider;

    public ChipAccessorFactory(IHiidFactory hiidFactory)
    {
        this.hiidFactory = hiidFactory;
        var detectInfoDecoder = new DetectInfoDecoder(new CborSerializer(), hiidFactory);
        interceptorProvider = new HiCommandInterceptorProvider(
        [
            new EnterControlledStateHiCommandInterceptor(), new EnterControlledStateWithSessionEstablishedHiCommandInterceptor(),
            new ExitControlledStateHiCommandInterceptor(), new OpenSopiSessionHiCommandInterceptor(), new CloseSopiSessionHiCommandInterceptor(),
            new OpenUpdateSessionHiCommandInterceptor(), new CloseUpdateSessionHiCommandInterceptor(),
            new DetectInfoGetDetectInfoInterceptor(detectInfoDecoder), new DetectInfoGetVersionInterceptor(detectInfoDecoder),
            new DetectInfoGetSsmInfoInterceptor(detectInfoDecoder), new DetectInfoGetHiidInterceptor(detectInfoDecoder),
            new DetectInfoGetAppStateInterceptor(detectInfoDecoder),
        ]);
    }

    public async Task<ICoreChipAccessor> Create(IMediumService mediumService, IHICommandEventFactoryProvider commandEventFactoryProvider,
        IUtlMetadataHandlerSwitch utlMetadataHandlerSwitch, string mediumSessionId, string port)
    {
        var properties = await mediumService.GetMediumPropertiesAsync(mediumSessionId, ProtocolProperty).ConfigureAwait(false);
        if (properties == null || !properties.TryGetValue(ProtocolProperty, out var protocol) || protocol?.Value == null)
        {
            throw new ChipServiceException(ErrorId.CommunicationError, false, $"The medium of session {mediumSessionId} does not report its protocol.");
        }

        var transport = protocol.Value.ToString();
        var version = ProgrammingProtocolVersions.Aurora;
        if (transport is "PIF2" or "IIC")
        {
            var identification = await new Pif2Protocol(mediumService, mediumSessionId, port).IdentifyAsync().ConfigureAwait(false);
            version = new InstrumentState(identification).GetProgrammingProtocolVersion() == ProgrammingProtocolVersions.Utl ? ProgrammingProtocolVersions.Utl : version;
        }

        return new CoreChipAccessor(mediumService, commandEventFactoryProvider, utlMetadataHandlerSwitch, hiidFactory,
            transport, mediumSessionId, port, version);
    }

    public IMemoryChipAccessor Create(ICoreChipAccessor coreChipAccessor)
    {
        return new MemoryChipAccessor(coreChipAccessor, interceptorProvider);
    }
}
