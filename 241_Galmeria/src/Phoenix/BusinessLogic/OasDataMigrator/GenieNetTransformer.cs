using System;
using Galmeria.Office.DataProvider;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator
{
    /// <summary>
    /// Transformer for sessions of the legacy fitting module 196609. The layout of those sessions is not
    /// available, so they are refused.
    /// </summary>
    internal sealed class GenieNetTransformer : IOasDataTransformer
    {
        public ISessionData Transform(ISessionData sessionData, IClientData sourceClientData)
        {
            throw new NotSupportedException("Sessions of module 196609 can not be transformed.");
        }

        public OasMigratorErrorDetails[] GetTransformerErrors()
        {
            return new OasMigratorErrorDetails[0];
        }
    }
}
