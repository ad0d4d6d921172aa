using Galmeria.RemoteAssistance.IdentityClientInterface;

namespace Galmeria.UserAccountLoginWrapper;

/// <summary>
/// Builds login session managers. The interactive manager is a process-wide singleton guarded by a
/// lock. Non-interactive managers are new on every call and never stored.
/// </summary>
public static class LoginSessionManagerCreator
{
    private static readonly object instanceLock = new();

    private static ILoginSessionManager Instance { get; set; }

    public static ILoginSessionManager CreateInteractiveLoginSessionManager(IB2CConfiguration configuration,
        IEnvironmentPlatform environmentPlatform, ILogger logger, bool enforceCreation = false)
    {
        // Checked outside the lock to skip locking once an instance exists, then checked again
        // inside it so two racing callers build only one.
        if (Instance == null || enforceCreation)
            lock (instanceLock)
            {
                // With enforceCreation set, the existing instance is replaced, and callers holding
                // the old one keep using it.
                if (Instance == null || enforceCreation)
                {
                    var tokenProvider = new InteractiveTokenProvider(configuration, environmentPlatform, logger);
                    var tokenInfoExtractor = new TokenInfoExtractor();
                    Instance = new LoginSessionManager(tokenProvider, tokenInfoExtractor);
                }
            }

        return Instance;
    }

    public static ILoginSessionManager CreateNonInteractiveLoginSessionManager(IB2CConfiguration configuration,
        string user, string password)
    {
        var tokenProvider = new NonInteractiveTokenProvider(new B2CHelper(configuration), user, password);
        var tokenInfoExtractor = new TokenInfoExtractor();
        return new LoginSessionManager(tokenProvider, tokenInfoExtractor);
    }
}
