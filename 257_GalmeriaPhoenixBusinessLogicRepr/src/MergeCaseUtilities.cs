/*
 * Bundles the services merge cases share, the trimmer engine, tinnitus data handler, tinnitus
 * engine and variability-model query, behind read-only properties set once by constructor
 * injection. It is exported as non-singleton, so each importer gets its own instance. Logging is
 * optional and lazily created.
 */
using System;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine;
[Export<MergeCaseUtilities>(IsSingleton = false)]
internal class MergeCaseUtilities
{
    private readonly Lazy<ILogging<MergeCaseUtilities>>? logging;

    private readonly ITrimmerEngine trimmerEngine;

    private readonly ITinnitusTemporaryDataHandler tinnitusTemporaryDataHandler;

    private readonly ITinnitusEngine tinnitusEngine;

    private readonly IQueryVariabilityModel queryVariabilityModel;

    [ImportingConstructor]
    public MergeCaseUtilities(
        ITrimmerEngine trimmerEngine,
        ITinnitusTemporaryDataHandler tinnitusTemporaryDataHandler,
        ITinnitusEngine tinnitusEngine,
        IQueryVariabilityModel queryVariabilityModel,
        [Instance(IsOptional = true)]
            Lazy<ILogging<MergeCaseUtilities>>? logging = null)
    {
        this.trimmerEngine = trimmerEngine;
        this.tinnitusTemporaryDataHandler = tinnitusTemporaryDataHandler;
        this.tinnitusEngine = tinnitusEngine;
        this.queryVariabilityModel = queryVariabilityModel;
        this.logging = logging;
    }

    /// <summary>
    /// Null when no logger was injected. The first read creates the lazy logger.
    /// </summary>
    public ILogging? LoggingService => logging?.Value;

    public ITrimmerEngine TrimmerEngine => trimmerEngine;

    public ITinnitusTemporaryDataHandler TemporaryDataHandler => tinnitusTemporaryDataHandler;

    public ITinnitusEngine TinnitusEngine => tinnitusEngine;

    public IQueryVariabilityModel QueryVariabilityModel => queryVariabilityModel;
}
