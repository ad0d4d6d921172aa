/*
 * Holds the facts about a transfer-settings source session that the description provider reads:
 * its id, whether it counts as modified, and its update time, all set once in the constructor.
 */
using System;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
    public class TransferSettingsSourceSessionInfo
    {
        public string SessionId { get; }
        public bool IsModified { get; }
        public DateTime UpdateTime { get; }

        public TransferSettingsSourceSessionInfo(string sessionId,
                                                 bool isModified,
                                                 DateTime updateTime)
        {
            SessionId = sessionId;
            IsModified = isModified;
            UpdateTime = updateTime;
        }
    }
}
