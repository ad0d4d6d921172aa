/*
 * Passes session data through a migration as a clone and reports no transformer errors.
 */
using Galmeria.Office.DataProvider;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator;

internal sealed class OasDataTransformer : IOasDataTransformer
{
    public ISessionData Transform(ISessionData sessionData, IClientData sourceClientData)
    {
        return sessionData.Clone();
    }

    public OasMigratorErrorDetails[] GetTransformerErrors()
    {
        // Returns null, not an empty array, so callers must check for null.
        return null;
    }
}
