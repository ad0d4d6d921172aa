using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// A piece of client data that could not be migrated, and the session it belongs to.
    /// </summary>
    public class MigrationDataError
    {
        public MigrationDataError(MigrationErrorId errorId)
        {
            ErrorId = errorId;
        }

        public MigrationErrorId ErrorId { get; private set; }

        public DateTime SessionCreationDate { get; set; }
    }
}
