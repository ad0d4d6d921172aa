/*
 * Declares an asynchronous factory that opens and returns a new ITransaction.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.Database;

public interface ITransactionFactory
{
    Task<ITransaction> BeginTransactionAsync();
}
