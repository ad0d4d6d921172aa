using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>Provides smart speaker module related info not part of any other manager.</summary>
public interface ISmartSpeakerModuleInfoProvider
{
    /// <summary>
    /// Returns the messages as a sequence of Message objects.
    /// </summary>
    IEnumerable<Message> GetSmartSpeakerMessages();
}
