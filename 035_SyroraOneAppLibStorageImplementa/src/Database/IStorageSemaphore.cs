/*
 * Wait and release pair that RunCommandAsync holds around connecting and running each command.
 */
namespace Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

public interface IStorageSemaphore
{
    Task WaitAsync();

    int Release();
}
