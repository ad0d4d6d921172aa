/*
 * Builds the trimmer conflict resolver chain and returns its head. The chain runs TinnitusOnOff,
 * then LocalControls, then DAI, then Default. Each resolver receives the next one in its
 * constructor, so they are built in reverse order, starting with the default resolver, which ends
 * the chain. All of them share one trimmer engine and one logger. Only the DAI resolver also
 * receives the prescription engine.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager.Features.ConflictHandling.BinauralConflicts.TrimmerConflictResolvers;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts.TrimmerConflictResolvers;

public static class TrimmerConflictsResolverFactory
{
    public static ITrimmerConflictResolver CreateResolver(
        ITrimmerEngine trimmerEngine,
        IPrescriptionEngine prescriptionEngine,
        ILogging logging)
    {
        var defResolver = new DefaultConflictResolver(trimmerEngine, logging);
        var daiResolver = new DAIConflictResolver(trimmerEngine, prescriptionEngine, defResolver, logging);
        var locControlResolver = new LocalControlsConflictResolver(trimmerEngine, daiResolver, logging);
        var tinSwitchOnOffResolver = new TinnitusOnOffConflictResolver(trimmerEngine, locControlResolver,
            logging);

        return tinSwitchOnOffResolver;
    }
}
