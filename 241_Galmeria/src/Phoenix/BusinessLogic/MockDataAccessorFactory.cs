/*
 * Exported as a singleton under the provider id "Mock", it hands out a new MockDataAccessor on
 * every Create call.
 */
using Galmeria.Office.DataProvider;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic
{
    [Export(typeof(IDataAccessorFactory), IsSingleton = true)]
    public class MockDataAccessorFactory : IDataAccessorFactory
    {
        #region IDataAccessorFactory

        public string DataProviderId => "Mock";

        public IDataAccessor Create()
        {
            return new MockDataAccessor();
        }

        #endregion
    }
}
