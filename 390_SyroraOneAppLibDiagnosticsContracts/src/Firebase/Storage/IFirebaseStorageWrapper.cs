/*
 * Uploads a local file to a Firebase Storage destination, asynchronously.
 */
namespace Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Storage;

public interface IFirebaseStorageWrapper
{
    Task PutFile(string destination, string fullFileName);
}
