using System.Threading.Tasks;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Logical.Interceptor;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Creates the chip accessors of a port: the core accessor speaks the protocol the medium reports
/// in its "Protocol" property, and the memory accessor adds the memory-map operations on top.
/// </summary>
internal sealed class ChipAccessorFactory : IChipAccessorFactory
{
    private const string ProtocolProperty = "Protocol";

    private readonly IHiidFactory hiidFactory;

    /// <summary>
    /// The interceptors that keep a memory accessor's cache in line with the commands run on the instrument.
    /// </summary>
    private readonly IHICommandInterceptorProvider interceptorProvider = new HiCommandInterceptorProvider(
    [
        new EnterControlledStateHiCommandInterceptor(), new EnterControlledStateWithSessionEstablishedHiCommandInterceptor(),
        new ExitControlledStateHiCommandInterceptor(), new OpenSopiSessionHiCommandInterceptor(), new CloseSopiSessionHiCommandInterceptor(),
        new OpenUpdateSessionHiCommandInterceptor(), new CloseUpdateSessionHiCommandInterceptor(),
    ]);

    public ChipAccessorFactory(IHiidFactory hiidFactory)
    {
        this.hiidFactory = hiidFactory;
    }

    public async Task<ICoreChipAccessor> Create(IMediumService mediumService, IHICommandEventFactoryProvider commandEventFactoryProvider,
        IUtlMetadataHandlerSwitch utlMetadataHandlerSwitch, string mediumSessionId, string port)
    {
        var properties = await mediumService.GetMediumPropertiesAsync(mediumSessionId, ProtocolProperty).ConfigureAwait(false);
        if (properties == null || !properties.TryGetValue(ProtocolProperty, out var protocol) || protocol?.Value == null)
        {
            throw new ChipServiceException(ErrorId.CommunicationError, false, $"The medium of session {mediumSessionId} does not report its protocol.");
        }

        return new CoreChipAccessor(mediumService, commandEventFactoryProvider, utlMetadataHandlerSwitch, hiidFactory,
            protocol.Value.ToString(), mediumSessionId, port);
    }

    public IMemoryChipAccessor Create(ICoreChipAccessor coreChipAccessor)
    {
        return new MemoryChipAccessor(coreChipAccessor, interceptorProvider);
    }
}
