/*
 * Answers two questions for the remote assistance preferences. First, whether there is anything to
 * show, taken from the manager's availability check. Second, a condition named "RaNotInUse" that
 * holds while the status reports remote assistance as off. Each import gets a new instance.
 */
using System;
using System.Collections.Generic;

using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
// using Galmeria.Phoenix.CommonUI.Config; (no part holds this namespace; nothing used from it)
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Preferences
{
    [Export(typeof(IRemoteAssistancePreferenceSupport), IsSingleton = false)]
    public class RemoteAssistancePreferenceSupport : IRemoteAssistancePreferenceSupport
    {
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<IRemoteAssistanceManager> remoteAssistanceManager;

        [ImportingConstructor]
        public RemoteAssistancePreferenceSupport(Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus, Lazy<IRemoteAssistanceManager> remoteAssistanceManager)
        {
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.remoteAssistanceManager = remoteAssistanceManager;
        }

        public bool HasContentToShow() => this.remoteAssistanceManager.Value.IsRemoteAssistanceAvailable();
        /// <summary>
        /// The lambda ignores its argument and reads the status each time it is evaluated, not when
        /// the pair is created.
        /// </summary>
        public KeyValuePair<string, Func<object, bool>> GetConditionForRaNotInUse() => new("RaNotInUse", _ => this.remoteAssistanceStatus.Value.IsOff);
    }
}
