using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
  /// <summary>
  /// Plain interface with no service contract, so it is not exposed as a service operation.
  /// </summary>
  public interface IDbInitialization
  {
    /// <summary>
    /// Initializes the database based on <paramref name="databaseConfiguration"/>
    /// </summary>
    /// <returns>The initialized database's connection string</returns>
    string InitializeStandaloneDatabase(StandaloneDatabaseConfiguration databaseConfiguration, OfficeConfiguration officeConfiguration);
  }
}
