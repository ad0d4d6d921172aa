using Syrora.OneApp.Lib.Storage.Contracts.Database;
// using Syrora.OneApp.Lib.Storage.Contracts.Database.FileDataBase;
using System;
using System.Collections.Generic;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Streaming
{
    /// <summary>
    /// Holds one migrated equalizer record whose entries map each legacy storage key to its
    /// converted JSON.
    /// </summary>
    public class EqualizerFrequenciesStoreable :IStoreable
    {
        public string Key => _key;
        public IReadOnlyDictionary<string, string> StorageKeyValueDictionary => _storedFrequencies;
        public Dictionary<string, string> EqualizerFrequencies => _storedFrequencies;
        public bool SecureStorage => false;
        public Guid Id => _id;

        private readonly Guid _id;
        private readonly string _key;
        private readonly Dictionary<string,string> _storedFrequencies;

        public EqualizerFrequenciesStoreable(Guid id, Dictionary<string,string> equalizerFrequencies)
        {
            _id = id;
            // The key is always the type name, so every instance shares one storage key and only
            // the Id tells records apart.
            _key = nameof(EqualizerFrequenciesStoreable);
            // Keeps the caller's dictionary itself, so later changes by the caller show through
            // StorageKeyValueDictionary. The parameter is named as EqualizerFrequencies, so a stored
            // record is read back through this constructor.
            _storedFrequencies = equalizerFrequencies;
        }
    }
}
