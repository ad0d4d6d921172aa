using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    /// <summary>
    /// Leaves every session as it is and answers false (nothing changed): the conversion of a generation-5 trimmer grid
    /// to speech kneepoints (the grid's kneepoint tables) is not in the tree.
    /// </summary>
    [Export(typeof(ITrimmerGridAlignment), IsSingleton = true)]
    internal sealed class TrimmerGridAlignment : ITrimmerGridAlignment
    {
        public bool ConvertGeneration5ToSpeechKneepoints(SessionData sessionData) => false;
    }
}
