/*
 * Self-typed PhoenixEvent carrying one OfficeMigratorInfo that describes the migration it reports
 * on.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class MigrationProgressEvent : PhoenixEvent<MigrationProgressEvent>
  {
    public OfficeMigratorInfo MigrationInfo { get; set; }
  }
}
