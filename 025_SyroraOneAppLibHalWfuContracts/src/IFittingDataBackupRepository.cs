/*
 * Queries and removes fitting data backups by serial number and update token.
 */
namespace Syrora.OneApp.Lib.Hal.Wfu.Contracts;

public interface IFittingDataBackupRepository
{
    Task<bool> HasStoredFittingData(string serialNumber, Guid updateToken);
    bool TryRemoveFittingDataBackup(string serialNumber, Guid? updateToken);
}
