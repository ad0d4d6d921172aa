using Galmeria.Office.DataProvider;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator
{
    /// <summary>
    /// Interface for the OasDataTransformer
    /// </summary>
    public interface IOasDataTransformer
    {
        /// <summary>
        /// Transform the given session data.
        /// </summary>
        /// <param name="sessionData">Session data to transform</param>
        /// <param name="sourceClientData">The source client data for the session in case it is needed for a correct transformation.</param>
        /// <returns>The transformed SessionData structure</returns>
        ISessionData Transform(ISessionData sessionData, IClientData sourceClientData);

        /// <summary>
        /// Returns a list of errors that occurred during the last migration. The list will be reset at the start of each migration.
        /// </summary>
        /// <returns>The transformer errors.</returns>
        OasMigratorErrorDetails[] GetTransformerErrors();
    }
}
