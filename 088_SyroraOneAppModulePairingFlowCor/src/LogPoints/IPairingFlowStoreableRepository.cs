/*
 * Contract for storing a key string with a date; the GUID arrives as a string, and only RemoveKeys
 * is synchronous.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.PairingFlow.Core.LogPoints;

public interface IPairingFlowStoreableRepository
{
    void RemoveKeys();

    Task UpdateKeyDate();

    Task AddNewKeys(string keyGuid);

    Task<string> GetKeyValue();

    Task<DateTime> GetKeyDateValue();
}
