/*
 * Adds a cache version Guid, a client id and a keychain security group to the inherited tenant,
 * policies and instance settings.
 */
using System;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

public interface IPublicClientApplicationConfiguration : IStringAuthorizableConfiguration
{
    Guid CacheVersion { get; }
    string ClientId { get; }
    string KeychainSecurityGroup { get; }
}
