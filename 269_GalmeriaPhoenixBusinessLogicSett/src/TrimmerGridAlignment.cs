using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    /// <summary>
    /// Aligns the trimmer grid of a session's generation-5 instruments with their gain curve (speech kneepoints). The
    /// conversion itself (the generation-5 grid's kneepoint tables) is not in the tree: every session stays as it is
    /// (false, nothing changed).
    /// </summary>
    [Export(typeof(ITrimmerGridAlignment), IsSingleton = true)]
    internal sealed class TrimmerGridAlignment : ITrimmerGridAlignment
    {
        public bool ConvertGeneration5ToSpeechKneepoints(SessionData sessionData) => false;
    }
}
