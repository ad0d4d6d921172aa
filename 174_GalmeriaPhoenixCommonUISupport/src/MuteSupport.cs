/*
 * Holds hearing-instrument mute settings for each connected side so they can be changed for a
 * while and put back later. StoreMuteState records the current mute flag of each connected side
 * and the session it belongs to. RestoreMuteState writes back only the flags that differ, and only
 * for that same session. The other methods pass straight through to the indicator demonstration
 * manager, and the side-less SetMuteState first checks the menu commands.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(new[] { typeof(IMuteSupport) }, IsSingleton = true)]
    public class MuteSupport : IMuteSupport, ILoggable
    {
        private Lazy<ICommandCatalog> commandCatalog;
        private Lazy<IIndicatorDemonstrationManager> demoManager;
        private Lazy<IKnowConnectedSides> knowConnectedSides;
        // Session whose state was last stored. It is null until the first store, so a restore with
        // a null id passes the session check.
        private string mementoSessionId;
        private readonly Lazy<ILogging<MuteSupport>> logging;

        public ILogging Logging => logging?.Value;

        // Stored mute flag for each side. Entries are overwritten but never removed, so a side
        // stored in an earlier call stays here even if it is no longer connected.
        private Dictionary<StrictSide, bool> muteMemento = new Dictionary<StrictSide, bool>();

        [ImportingConstructor]
        public MuteSupport(Lazy<ICommandCatalog> commandCatalog,
            Lazy<IIndicatorDemonstrationManager> demoManager,
            Lazy<IKnowConnectedSides> knowConnectedSides,
            [Instance(IsOptional = true)] Lazy<ILogging<MuteSupport>> logging = null)
        {
            this.logging = logging;
            this.commandCatalog = commandCatalog;
            this.demoManager = demoManager;
            this.knowConnectedSides = knowConnectedSides;
        }

        public void RestoreMuteState(string sessionId)
        {
            // A restore for a different session is logged and skipped, so one session's state is
            // never applied to another.
            if (sessionId != this.mementoSessionId)
            {
                this.Log().Warn("Tried to restore mute state for a different session than the state was created for. Call ignored.");
                return;
            }

            // Only sides that are connected now are restored. A side with no stored entry is
            // logged and skipped, and the other sides are still restored.
            foreach (StrictSide side in this.knowConnectedSides.Value.ConnectedSides)
            {
                if (!this.muteMemento.ContainsKey(side))
                {
                    this.Log().Warn($"Tried to restore mute state, but it hasn't been stored for: {side}. Call ignored.");
                    continue;
                }

                bool muteState = this.demoManager.Value.IsMuted(sessionId, side);

                // SetMuted is called only when the stored flag differs from the current one. For
                // example, if left was stored as muted and is still muted, no call is made for
                // left.
                if (this.muteMemento[side] != muteState)
                {
                    this.demoManager.Value.SetMuted(sessionId, side, this.muteMemento[side]);
                }
            }
        }

        public void StoreMuteState(string sessionId)
        {
            this.mementoSessionId = sessionId;
            foreach (StrictSide side in this.knowConnectedSides.Value.ConnectedSides)
            {
                bool muteState = this.demoManager.Value.IsMuted(sessionId, side);
                this.muteMemento[side] = muteState;
            }
        }

        public void SetMuteState(string sessionId, bool muted)
        {
            // Each side is changed only while its menu command can execute with a null parameter.
            // If only the right command is enabled, just the right side changes.
            if (this.commandCatalog.Value.GetCommand("MenuAndToolBar.MuteLeft").CanExecute(null))
            {
                this.demoManager.Value.SetMuted(sessionId, StrictSide.Left, muted);
            }

            if (this.commandCatalog.Value.GetCommand("MenuAndToolBar.MuteRight").CanExecute(null))
            {
                this.demoManager.Value.SetMuted(sessionId, StrictSide.Right, muted);
            }
        }

        public bool IsMuted(string sessionId, StrictSide side)
        {
            return this.demoManager.Value.IsMuted(sessionId, side);
        }

        public void SetMuteState(string sessionId, StrictSide side, bool muted)
        {
            this.demoManager.Value.SetMuted(sessionId, side, muted);
        }
    }
}
