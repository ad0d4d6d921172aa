/*
 * Creates data accessors and reports a provider id string.
 */
namespace Galmeria.Office.DataProvider
{
    public interface IDataAccessorFactory
    {
        string DataProviderId { get; }

        IDataAccessor Create();
    }
}
