using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.GenieViews.Connection.Connection;
using System;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews;

/// <summary>
/// Module to manage <c>BeepService</c>.
/// </summary>
[Export(typeof(IBeepService), typeof(IPhoenixModule), IsSingleton = true)]
public class BeepService : Module, IBeepService
{
    /// <summary>
    /// Dictionary over boolean flags indicating which medium connections are beeping.
    /// </summary>
    private readonly IDictionary<string, bool> beepingChannels;

    /// <summary>
    /// Provides access to functionality in <c>DetectManager</c> component.
    /// </summary>
    private readonly Lazy<IDetectManager> detectManager;

    /// <summary>
    /// Provides access to temporary session manager.
    /// </summary>
    private readonly Lazy<ITemporarySessionManager> temporarySessionManager;

    /// <summary>
    /// The usage logger.
    /// </summary>
    private readonly Lazy<IUsageLogger> usageLogger;

    /// <summary>
    /// Initializes a new instance of the <see cref="BeepService"/> class.
    /// </summary>
    /// <param name="moduleSupport">Helper object for key module functions.</param>
    /// <param name="detectManager">Provides access to functionality in <c>DetectManager</c> component.</param>
    /// <param name="temporarySessionManager">Provides access to temporary session manager.</param>
    /// <param name="usageLogger">The usage logger.</param>
    [ImportingConstructor]
    public BeepService(IModuleSupport moduleSupport, Lazy<IDetectManager> detectManager, Lazy<ITemporarySessionManager> temporarySessionManager, Lazy<IUsageLogger> usageLogger)
        : base(moduleSupport)
    {
        this.detectManager = detectManager;
        this.temporarySessionManager = temporarySessionManager;
        this.usageLogger = usageLogger;
        // A concurrent dictionary is used because PlayBeep and the completion handler may update
        // it from different threads.
        this.beepingChannels = new ConcurrentDictionary<string, bool>();
    }

    /// <summary>
    /// Initialize this object.
    /// </summary>
    public override void Initialize()
    {
        SubscribeToEvent<PlayingSpottingBeepsCompletedEvent>(OnBeepCompleted, EventThread.UiObject);
        // Clearing on initialize makes sure no channel is left marked as beeping from earlier
        // state, which would block CanBeep for it.
        beepingChannels.Clear();
    }

    /// <summary>
    /// Plays the beep.
    /// </summary>
    /// <param name="communicationChannel">The communication channel.</param>
    /// <param name="buttonExtraId">Usage log button Id.</param>
    public void PlayBeep(string communicationChannel, string buttonExtraId)
    {
        LogBeepClicked(buttonExtraId);

        //We can asume that there is always a session. We checked in FindPatient that we had a session and we are not allowed to change it when we are in Wireless detection
        var sessionId = temporarySessionManager.Value.SessionThatOwnsMediumConnection;
        // The channel is marked as beeping before the request is sent, so a completion event
        // arriving quickly sets it back to false and not the other way round.
        beepingChannels[communicationChannel] = true;
        // This version's detect manager takes the beep's volume level (0, 5, 10, 15, 20: 211's beep levels), not an output
        // type: the plain beep (no output type) is the first level, 0.
        detectManager.Value.PlaySpottingBeeps(sessionId, communicationChannel, 0);
    }

    /// <summary>
    /// Determines whether this instance is beeping.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if this instance is beeping; otherwise, <c>false</c>.
    /// </returns>
    public bool IsBeeping()
    {
        // An empty dictionary or one with only false entries means nothing is beeping.
        return beepingChannels.Values.Any(x => x);
    }

    /// <summary>
    /// Determines whether this instance can beep the specified communication channel.
    /// </summary>
    /// <param name="communicationChannel">The communication channel.</param>
    /// <returns>
    ///   <c>true</c> if this instance can beep the specified communication channel; otherwise, <c>false</c>.
    /// </returns>
    public bool CanBeep(string communicationChannel)
    {
        // A channel that was never played is missing from the dictionary and counts as able to
        // beep. The key check also avoids the exception the indexer throws for a missing key.
        return !beepingChannels.ContainsKey(communicationChannel) || beepingChannels[communicationChannel] == false;
    }

    /// <summary>
    /// Called when beeping was completed.
    /// </summary>
    /// <param name="e">The event.</param>
    private void OnBeepCompleted(PlayingSpottingBeepsCompletedEvent e)
    {
        // Entries are set to false rather than removed, so the dictionary keeps one entry for
        // every channel that has ever beeped.
        beepingChannels[e.CommunicationChannel] = false;
        // Commands only re-check CanExecute when asked, so a requery is queued at background
        // priority to re-enable beep buttons bound to CanBeep.
        BeginInvoke(CommandManager.InvalidateRequerySuggested, DispatcherPriority.Background);
    }

    /// <summary>
    /// Logs the beep clicked.
    /// </summary>
    /// <param name="extraId">The extra id.</param>
    private void LogBeepClicked(string extraId)
    {
        this.usageLogger.Value.ButtonClicked("PlayBeep", "WirelessDetectionView", extraId);
    }
}
