using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator;

/// <summary>
/// Creates the migration tasks the migrators run their work in.
/// </summary>
[Export(new[] { typeof(IMigrationTaskFactory) }, IsSingleton = true)]
public class MigrationTaskFactory : IMigrationTaskFactory
{
    public IMigrationTask Create(Action action) => new MigrationTask(action);
}
