/*
 * Decides whether a tinnitus acknowledgement must be shown, and records that it was given, using
 * persisted preferences. The check combines tinnitus support with a stored flag under the
 * RemoteAssistance category. Acknowledge writes true to that same path, so afterwards the check
 * returns false even while tinnitus stays configurable.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Acknowledgements;

[Export(typeof(IRemoteAssistanceTinnitusAcknowledgement), IsSingleton = true)]
public class RemoteAssistanceTinnitusAcknowledgement : IRemoteAssistanceTinnitusAcknowledgement
{
    /// <summary>
    /// Single preference path shared by the read in the property and the write in Acknowledge;
    /// changing it orphans earlier acknowledgements.
    /// </summary>
    private readonly PreferencePath fullPathIsTinnitusAccepted = new()
        { Category = "RemoteAssistance", Element = "RemoteAssistanceTinnitusWasAcknowledged" };

    /// <summary>
    /// Both dependencies are lazy, so they are resolved on first use of the property or Acknowledge
    /// rather than at construction.
    /// </summary>
    private readonly Lazy<IPreferencePersister> preferencePersister;
    private readonly StorageScope storageScope;
    private readonly Lazy<ITinnitusSupport> tinnitusSupport;

    [ImportingConstructor]
    public RemoteAssistanceTinnitusAcknowledgement(
        Lazy<IPreferencePersister> preferencePersister,
        Lazy<ITinnitusSupport> tinnitusSupport)
    {
        this.preferencePersister = preferencePersister;
        this.tinnitusSupport = tinnitusSupport;
    }

    /// <inheritdoc cref="IRemoteAssistanceTinnitusAcknowledgement.SetIsTinnitusAcknowledgeNeeded" />
    public bool SetIsTinnitusAcknowledgeNeeded
    {
        get
        {
            var isTinnitusConfigurable = tinnitusSupport.Value.IsTinnitusConfigurable();
            var isPreviousAcknowledged =
                preferencePersister.Value.LoadValue<bool>(fullPathIsTinnitusAccepted, storageScope);
            // Example: configurable and not yet acknowledged gives true; once acknowledged, or
            // when tinnitus is not configurable, it gives false.
            return isTinnitusConfigurable && !isPreviousAcknowledged;
        }
    }

    /// <inheritdoc cref="IRemoteAssistanceTinnitusAcknowledgement.Acknowledge" />
    public void Acknowledge() => preferencePersister.Value.SaveValue(fullPathIsTinnitusAccepted, true, storageScope);
}
