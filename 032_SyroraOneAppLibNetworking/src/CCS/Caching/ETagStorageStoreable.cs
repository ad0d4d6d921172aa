/*
 * Stored record holding a map from keys to ETag strings.
 */
using System;
using System.Collections.Generic;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Networking.CCS.Caching;

public sealed record ETagStorageStoreable(Guid Id, Dictionary<string, string> ETags) : IStoreable;
