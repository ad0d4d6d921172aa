/*
 * Builds OasDataMigrator instances for a given source and destination data provider. Each one gets
 * the injected migration task factory and a logger derived from this factory's own logging. The
 * progress callback injected at construction is the default. The three-argument overload replaces
 * it with a caller-supplied callback for that one migrator only.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Office.DataProvider;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator;

[Export(new[] { typeof(IOasDataMigratorFactory) }, IsSingleton = true)]
public class OasDataMigratorFactory : IOasDataMigratorFactory, ILoggable
{
    private readonly IOasMigratorProgressCallback progressCallback;
    private readonly IMigrationTaskFactory migrationTaskFactory;

    public ILogging Logging { get; private set; }

    [ImportingConstructor]
    public OasDataMigratorFactory(
        IOasMigratorProgressCallback progressCallback,
        IMigrationTaskFactory migrationTaskFactory,
        [Instance(IsOptional = true)]ILogging<OasDataMigratorFactory> logging = null)
    {
        this.progressCallback = progressCallback;
        this.migrationTaskFactory = migrationTaskFactory;
        this.Logging = logging;
    }

    public IOasDataMigrator CreateOasDataMigrator(IOasDataProvider source, IOasDataProvider destination)
    {
        return new OasDataMigrator(source, destination, progressCallback, migrationTaskFactory, this.Log().CreateLogging<OasDataMigrator>());
    }

    public IOasDataMigrator CreateOasDataMigrator(IOasDataProvider source, IOasDataProvider destination, IOasMigratorProgressCallback progressCallback)
    {
        // Here progressCallback is the parameter, which hides the field of the same name, so the
        // caller's callback is used instead of the injected one.
        return new OasDataMigrator(source, destination, progressCallback, migrationTaskFactory, this.Log().CreateLogging<OasDataMigrator>());
    }
}
