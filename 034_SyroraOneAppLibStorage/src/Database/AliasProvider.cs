/*
 * Builds and caches SQL column aliases for table/column pairs so that a qualified column can be
 * selected under a flat name. For example, ("orders", "id") gives the select fragment "orders.id
 * AS orders__id" and the alias "orders__id".
 */
using System.Collections.Concurrent;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

namespace Syrora.OneApp.Lib.Storage.Database;

public sealed class AliasProvider : IAliasProvider
{
    private readonly ConcurrentDictionary<(string tableName, string columnName), string> _columnSyntaxDictionary = new();
    private readonly ConcurrentDictionary<(string tableName, string columnName), string> _columnNameDictionary = new();

    public string AliasColumnSyntax(string tableName, string columnName)
    {
        // The value argument, including the nested AliasColumnName call, is built on every call,
        // even when the pair is already cached. GetOrAdd only skips storing the new value.
        return _columnSyntaxDictionary.GetOrAdd((tableName, columnName), $"{tableName}.{columnName} AS {AliasColumnName(tableName, columnName)}");
    }

    public string AliasColumnName(string tableName, string columnName)
    {
        return _columnNameDictionary.GetOrAdd((tableName, columnName), tableName + "__" + columnName);
    }
}
