/*
 * Creates the four execution contexts (general, uninitialized, interactive and exclusive) from the
 * same controller state, chip channel and command-event factory provider. Three of them take an
 * IUninitializeController. The exclusive one takes an IStateChangedNotifierAndUninitializer, which
 * extends that interface with state-change and audible-settings notifications.
 */
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService;

internal interface IExecutionContextFactory
{
    IExecutionContextGeneral CreateGeneral(
        AuroraChipControllerState chipControllerAuroraChipControllerState,            
        IChipChannel chipControllerChipChannel,        
        IHICommandEventFactoryProvider hiCommandEventFactoryProvider,
        IUninitializeController uninitializeHelper);

    IExecutionContextUninitialized CreateUninitialized(
        AuroraChipControllerState chipControllerAuroraChipControllerState,            
        IChipChannel chipControllerChipChannel,        
        IHICommandEventFactoryProvider hiCommandEventFactoryProvider,
        IUninitializeController uninitializeHelper);

    IExecutionContextInteractive CreateInteractive(
        AuroraChipControllerState chipControllerAuroraChipControllerState,            
        IChipChannel chipControllerChipChannel,        
        IHICommandEventFactoryProvider commandEventFactoryProvider,
        IUninitializeController uninitializeHelper);

    /// <summary>
    /// This parameter type supplies the RaiseStateChanged and
    /// RaiseAudibleSettingsUpdateStateChanged members that IExecutionContextExclusive declares. The
    /// uninitialize-only parameter given to the other three contexts has neither.
    /// </summary>
    IExecutionContextExclusive CreateExclusive(
        AuroraChipControllerState chipControllerAuroraChipControllerState,            
        IChipChannel chipControllerChipChannel,
        IHICommandEventFactoryProvider hiCommandEventFactoryProvider,
        IStateChangedNotifierAndUninitializer stateChangedNotifierAndUninitializer);
}
