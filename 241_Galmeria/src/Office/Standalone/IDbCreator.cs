namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Interface of Db Creator.
    /// </summary>
    public interface IDbCreator
    {
        /// <summary>
        /// Creates initial database.
        /// </summary>
        /// <param name="dbPath">Path to database.</param>
        void CreateInitialDatabase(string dbPath);
    }
}
