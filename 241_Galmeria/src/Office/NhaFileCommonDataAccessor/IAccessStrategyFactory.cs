using Galmeria.Office.DataProvider;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    /// <summary>
    /// Interface of access strategy factory.
    /// </summary>
    public interface IAccessStrategyFactory
    {
        /// <summary>
        /// Create access strategy.
        /// </summary>
        /// <param name="dataAccessor">specified facade</param>
        /// <param name="accessMode">with this access mode</param>
        /// <returns>created access strategy</returns>
        /// <exception cref="UnknownFormatException" />
        IAccessStrategy Create(IAccessStrategyFacade dataAccessor, NoahFileAccessMode accessMode);
    }
}
