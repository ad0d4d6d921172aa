/*
 * Declares two string-producing operations, each taking a table name and a column name.
 */
namespace Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

public interface IAliasProvider
{
    string AliasColumnSyntax(string tableName, string columnName);

    string AliasColumnName(string tableName, string columnName);
}
