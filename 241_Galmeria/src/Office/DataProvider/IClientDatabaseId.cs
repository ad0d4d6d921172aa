namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Identifies the database a client is stored in.
    /// </summary>
    public interface IClientDatabaseId
    {
    }
}
