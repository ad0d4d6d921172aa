/*
 * Republishes the microphone-muted state of the current fitting session as a
 * MicrophoneMutedStateChangedEvent whenever something that could change it happens. Initialize
 * subscribes five handlers on the UI thread. Four of them first check that the event belongs to
 * the current session, and the trimmer handler also checks the trimmer path. The connected-sides
 * handler republishes without any check. The muted value is queried afresh from tinnitus support
 * on every publish, so the module keeps no mute state of its own.
 */
using System;
using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class MuteMicrophoneModule : Module, ILoggable
    {
        /// <summary>
        /// Resolved on first use, which is the first handler call, and then supplies the session id
        /// used both for filtering and for publishing.
        /// </summary>
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        /// <summary>
        /// Null when no logging is supplied, in which case Logging also yields null.
        /// </summary>
        private readonly Lazy<ILogging<MuteMicrophoneModule>>? logging;

        public ILogging? Logging => logging?.Value;

        [ImportingConstructor]
        public MuteMicrophoneModule(
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ITinnitusSupport> tinnitusSupport,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<MuteMicrophoneModule>>? logging = null)
            : base(moduleSupport)
        {
            this.logging = logging;
            this.fittingSupport = fittingSupport;
            this.tinnitusSupport = tinnitusSupport;
        }

        public override void Initialize()
        {
            // Every handler is delivered on the UI thread, so each publish below also happens
            // there.
            SubscribeToEvent<SessionDataLoadedEvent>(OnSessionDataLoaded, EventThread.UI);
            SubscribeToEvent<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested, EventThread.UI);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged, EventThread.UI);
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged, EventThread.UI);
            SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged, EventThread.UI);
        }

        private void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            // Events for any other session are ignored, so listeners only hear about the active
            // session.
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                RaiseMicrophoneMutedStateChangedEvent();
            }
        }

        private void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                RaiseMicrophoneMutedStateChangedEvent();
            }
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // No session check here, so every side change republishes the state for the current
            // session.
            RaiseMicrophoneMutedStateChangedEvent();
        }

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                RaiseMicrophoneMutedStateChangedEvent();
            }
        }

        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            // The character is the path's unit part, the parameter its name part (TrimmerPathKey TrimmerCharacter -> Unit, TrimmerParamLevel2 -> Name)
            // Only trimmer changes whose path names the tinnitus character and the mute microphone
            // parameter matter; a change to any other trimmer leaves the mute state as it was.
            if (e.FittingSessionId == fittingSupport.Value.SessionId &&
                e.TrimmerPath.Any(path => TrimmerPath.GetPart(path, TrimmerPathKey.Unit) == ApiTrimmerCharacterTypes.Tinnitus.ToString() &&
                                          TrimmerPath.GetPart(path, TrimmerPathKey.Name) == ApiTrimmerCharacter1_Tinnitus_Param.MuteMicrophone.ToString()))
            {
                RaiseMicrophoneMutedStateChangedEvent();
            }
        }

        private void RaiseMicrophoneMutedStateChangedEvent()
        {
            // The sensor wraps both the query and the publish, and the using block disposes it
            // even if either throws.
            using (this.Log().CreatePerformanceSensor("RaiseMicrophoneMutedStateChanged"))
            {
                // Both fields read the same current session id, so the reported state always
                // matches the session named in the event.
                PublishEvent(new MicrophoneMutedStateChangedEvent
                {
                    FittingSessionId = fittingSupport.Value.SessionId,
                    IsMuted = tinnitusSupport.Value.IsMicrophoneMuted(fittingSupport.Value.SessionId, ProgramSlot.Current)
                });
            }
        }
    }
}
