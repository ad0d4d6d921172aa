using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.Composition;
using HiStateConstants = Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.HiStateUtlServiceConstants;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// A service that accesses the state utilities HI feature
/// </summary>
[Export(typeof(IHiStateUtlService), IsSingleton = true)]
public class HiStateUtlService: IHiStateUtlService, ILoggable
{
    private readonly IPhoenixMfDServiceManager mfDServiceManager;
    private readonly IMfDServiceCallbacks serviceCallbacks;
    private readonly IQueryHipcModel queryHipcModel;

    /// <summary>
    /// See <see cref="Galmeria.Phoenix.ApplicationService.LoggingService.ILoggable.Logging"/>
    /// </summary>
    public ILogging Logging { get; }

    /// <summary>Initializes a new instance of the <see cref="HiStateUtlService"/> class.</summary>
    [ImportingConstructor]
    public HiStateUtlService(IPhoenixMfDServiceManager mfDServiceManager,
                                          [Instance("HiStateCallbacks")]
                                          IMfDServiceCallbacks serviceCallbacks,
                                          IQueryHipcModel queryHipcModel,
                                          ILogging<IHiStateUtlService> logging)
    {
        this.mfDServiceManager = mfDServiceManager;
        this.serviceCallbacks = serviceCallbacks;
        this.queryHipcModel = queryHipcModel;

        Logging = logging;
    }

    /// <summary>
    /// Sets the counter for the demo period of the hearing instrument
    /// </summary>
    /// <param name="mediumConnectionSession"></param>
    /// <param name="side"></param>
    /// <param name="counter">The time reference of the RWC in minute resolution</param>
    /// <returns>True if successful</returns>
    public async Task<bool> SetDemoPeriodCounterAsync(MediumConnectionSession mediumConnectionSession,
        StrictSide side,
        int counter)
    {
        // The counter is sent under the HiStateConstants.Counter key, the same key the getter reads from
        // Output.
        Dictionary<string, object> input = new()
        {
            { HiStateConstants.Counter, counter },
        };

        var mfDInformation = await this.mfDServiceManager.ExecuteMethodAsync(
            MfDServiceFeatureContext.DemoFlex,
            HiStateConstants.SetDemoPeriodOperation,
            mediumConnectionSession,
            side,
            this.serviceCallbacks,
            input)
            .ConfigureAwait(false);

        // A null result means the operation failed; any non-null result counts as success, and its
        // content is not checked.
        if (mfDInformation is null)
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Gets the counter for the demo period of the hearing instrument
    /// </summary>
    /// <param name="mediumConnectionSession"></param>
    /// <param name="side"></param>
    /// <returns>The time reference of the RWC in minute resolution</returns>
    public async Task<int?> GetDemoPeriodCounterAsync(MediumConnectionSession mediumConnectionSession,
        StrictSide side)
    {
        var mfdInformation = await this.mfDServiceManager.ExecuteMethodAsync(
            MfDServiceFeatureContext.DemoFlex,
            HiStateConstants.GetDemoPeriodOperation,
            mediumConnectionSession,
            side,
            this.serviceCallbacks,
            null)
            .ConfigureAwait(false);

        if (mfdInformation is null)
        {
            return null;
        }

        // Throws if Output lacks the Counter key or holds a non-int boxed value; a direct cast
        // does not convert from other numeric types.
        var getCounter = (int)mfdInformation.Output[HiStateConstants.Counter];

        return getCounter;
    }

    /// <summary>
    /// Determines if the state utilities service is configured on the hearing instrument
    /// </summary>
    /// <returns>True if state utilities feature is available on the hearing instrument</returns>
    public async Task<bool> IsDemoPeriodCounterAvailable(MediumConnectionSession mediumConnectionSession,
        StrictSide side)
    {
        // Assumes an instrument is detected on this side; the generation check follows
        // immediately.
        var instrument = Utils.GetDetectedInstruments(mediumConnectionSession)
            .Value(side);
        
        // The generation gate runs before querying the instrument so older models fail fast
        // without a device round trip.
        if (!Utils.IsGenerationOrLater(this.queryHipcModel, instrument.HipcConfiguration, HiStateConstants.MinSupportedGeneration))
        {
            return false;
        }

        var (pathExists, infoFileExists) = await this.mfDServiceManager.HasOperationWithPath(
            featureContext: MfDServiceFeatureContext.DemoFlex,
            operationPath: HiStateConstants.GetDemoPeriodOperation,
            mediumConnection: mediumConnectionSession,
            side: side,
            callbacks: this.serviceCallbacks)
            .ConfigureAwait(false);

        // Both the operation path and its info file must exist for the counter to count as
        // available.
        return pathExists && infoFileExists;
    }
}
