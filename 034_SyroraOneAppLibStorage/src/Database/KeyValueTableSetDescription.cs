/*
 * Names the key/value table set, whose only table shares the set's name, so recovery drops
 * key_serialized_value itself.
 */
using System.Collections;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

namespace Syrora.OneApp.Lib.Storage.Database;

public sealed class KeyValueTableSetDescription : ITableSetDescription<KeySerializedValue<IStoreable>>
{
    public string TableSetName => "key_serialized_value";
    
    public IEnumerable<string> UtilizedTableNames => new List<string> { TableSetName };
}
