using Syrora.MpHal.MediumService;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Two stage creation: a core accessor first, then a memory accessor built on top of it.
/// </summary>
public interface IChipAccessorFactory
{
    /// <summary>
    ///     Creates a new <see cref="CoreChipAccessor" /> for working with a HI through a medium service
    ///     and an <see cref="IHICommandEventFactory"/>
    /// </summary>
    /// <param name="mediumService">An medium service, e.g. COM port</param>
    /// <param name="commandEventFactoryProvider">Provides access to command and events used with the HI</param>
    /// <param name="utlMetadataHandlerSwitch">Utl command handler for swapping UTL metadata to use when running post-boot HCP packages</param>
    /// <param name="mediumSessionId">Id of the medium session used for this connection</param>
    /// <param name="port">A port obtained from the targets discovery function</param>
    /// <returns>A new <see cref="CoreChipAccessor"/></returns>
    Task<ICoreChipAccessor> Create(IMediumService mediumService, IHICommandEventFactoryProvider commandEventFactoryProvider,
        IUtlMetadataHandlerSwitch utlMetadataHandlerSwitch, string mediumSessionId, string port);

    /// <summary>
    ///     Creates a new <see cref="IMemoryChipAccessor" /> for accessing a HI's HiApiInterface items
    /// </summary>
    /// <returns>A new <see cref="IMemoryChipAccessor"/></returns>
    IMemoryChipAccessor Create(ICoreChipAccessor coreChipAccessor);
}
