/*
 * Persisted form of one consent status, keyed by consent ID, which Newtonsoft.Json rebuilds
 * through the marked constructor.
 */
using System;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Syrora.OneApp.Lib.User.Consent.Storage
{
    public sealed class ConsentStatusStoreable : IStoreable
    {
        [JsonConstructor]
        public ConsentStatusStoreable(Guid id, string status, [CanBeNull] Version version = null)
        {
            Id = id;
            Status = status;
            // A record without a version, including JSON that lacks one, gets version 1.0.
            Version = version ?? new Version(1, 0);
        }

        public Guid Id { get; }
        public string Status { get; }
        public Version Version { get; }
    }
}
