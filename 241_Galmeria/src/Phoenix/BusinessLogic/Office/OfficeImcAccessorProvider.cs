/*
 * Exposes the IMC accessor of an office connection: each call looks the connection up by key in
 * the shared connection manager and returns that connection's accessor, without caching it here.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    [Export(typeof(IOfficeImcAccessorProvider))]
    internal class OfficeImcAccessorProvider : IOfficeImcAccessorProvider
    {
        private readonly IOasConnectionManager oasConnectionManager;

        [ImportingConstructor]
        public OfficeImcAccessorProvider(IOasConnectionManager oasConnectionManager)
        {
            this.oasConnectionManager = oasConnectionManager;
        }

        public IOfficeImcAccessor GetImcAccessor(OfficeConnectionKey connectionKey)
        {
            return oasConnectionManager.GetConnection(connectionKey).ImcAccessor;
        }
    }
}
