using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

/// <summary>
/// Covariant in T so descriptions register under ITableSetDescription&lt;IStoreable&gt;.
/// </summary>
public interface ITableSetDescription<out T>
    where T: IStoreable
{
    /// <summary>
    /// The name of the table set this class implements. Usually equal to the name of the actual table to which the table set is mapped.
    /// </summary>
    string TableSetName { get; }

    /// <summary>
    /// All table names utilized by this description. If this is a search table set, it should list all tables this set is capable of searching.
    /// </summary>
    IEnumerable<string> UtilizedTableNames { get; }
}
