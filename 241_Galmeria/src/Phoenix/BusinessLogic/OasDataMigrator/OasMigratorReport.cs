/*
 * Holds the source and destination client ids of a migrated client and the errors collected for
 * it.
 */
using System.Collections.Generic;
using Galmeria.Office.DataProvider;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator;

public class OasMigratorReport
{
    public IClientId SourceClientId { get; set; }
    public IClientId DestinationClientId { get; set; }
    public IReadOnlyCollection<OasMigratorErrorDetails> ErrorDetails { get; set; }
}
