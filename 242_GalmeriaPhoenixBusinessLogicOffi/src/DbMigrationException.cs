namespace Galmeria.Phoenix.BusinessLogic.Office
{
    using System;

    /// <summary>The standalone database could not be migrated; the error says why.</summary>
    public class DbMigrationException : Exception
    {
        public DbMigrationException(DbMigrationError migrationError, string message, Exception innerException = null)
            : base(message, innerException)
        {
            this.MigrationError = migrationError;
        }

        public DbMigrationError MigrationError { get; }
    }
}
