/*
 * Event data pairing a migration progress snapshot with the kind of progress it reports.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator;

public class OasMigrationEventArgs : EventArgs
{
    public OasMigratorInfo MigrationInfo { get; set; }
    public OasMigratorProgressType ProgressType { get; set; }
}
