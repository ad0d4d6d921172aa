/*
 * Supplies the cloud session library's configuration and stores the cloud URL and the
 * geodistribution URI that are assigned to it. Only the tenant, the client id and the AAD instance
 * URL come from app configuration, and they are read on each access. The role flag and the desktop
 * flag are fixed to false. Reading any of the user, policy, redirect, scope or window members
 * throws NotImplementedException.
 */
using System.Reflection;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using JetBrains.Annotations;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud;

[UsedImplicitly]
internal class RemoteAssistanceCloudSessionConfiguration : IRemoteAssistanceCloudSessionConfiguration,
                                                           IRemoteAssistanceCloudUrlSetter,
                                                           IRemoteAssistanceGeodistributionServiceUriSetter
{
    /// <summary>
    /// Starts with an empty handler, so it can be raised without a null check.
    /// </summary>
    public event EventHandler<IRemoteAssistanceCloudSessionConfiguration> ConfigurationUpdated = (_, _) => { };

    private readonly IAppConfiguration _appConfiguration;

    public RemoteAssistanceCloudSessionConfiguration(IAppConfiguration appConfiguration)
    {
        _appConfiguration = appConfiguration;
    }

    /// <summary>
    /// GetCurrentMethod here returns the getter, so the exception message is the accessor name,
    /// such as get_UserName.
    /// </summary>
    public string UserName => throw new NotImplementedException(MethodBase.GetCurrentMethod()?.Name);

    public string UserPassword => throw new NotImplementedException(MethodBase.GetCurrentMethod()?.Name);

    public string SignInPolicy => throw new NotImplementedException(MethodBase.GetCurrentMethod()?.Name);

    public string SignUpPolicy => throw new NotImplementedException(MethodBase.GetCurrentMethod()?.Name);

    public string EditProfilePolicy => throw new NotImplementedException(MethodBase.GetCurrentMethod()?.Name);

    public string ResetPasswordPolicy => throw new NotImplementedException(MethodBase.GetCurrentMethod()?.Name);

    public string InvitationFlowPolicy => throw new NotImplementedException(MethodBase.GetCurrentMethod()?.Name);

    public string RedirectUri => throw new NotImplementedException(MethodBase.GetCurrentMethod()?.Name);

    public string PolicyFlowVersion => throw new NotImplementedException(MethodBase.GetCurrentMethod()?.Name);

    public string[] Scopes => throw new NotImplementedException(MethodBase.GetCurrentMethod()?.Name);

    public object MainWindow => throw new NotImplementedException(MethodBase.GetCurrentMethod()?.Name);

    public bool IsHcpRoleRequired => false;

    public string AadInstanceUrl => _appConfiguration.RemoteAssistanceAadInstanceUrl;

    public string Tenant => _appConfiguration.RemoteAssistanceTenant;

    public string ClientId => _appConfiguration.RemoteAssistanceClientId;

    /// <summary>
    /// These are plain stored values with no default, so they stay null until something assigns
    /// them.
    /// </summary>
    public string RaCloudUrl { get; set; }

    public Uri GeodistributionServiceUri { get; set; }

    public bool AreDesktopFeaturesEnabled => false;
}
