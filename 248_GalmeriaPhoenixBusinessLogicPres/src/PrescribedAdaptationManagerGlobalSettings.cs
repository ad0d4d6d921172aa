namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// The adaptation manager's prescribed global settings. No prescribed start step is kept here: the AdaptationManagerGlobal
    /// unit's prescriber starts the adaptation at the first step, for which the progress validation's progress from the end
    /// step only is the same.
    /// </summary>
    [Export(typeof(IPrescribedAdaptationManagerGlobalSettings), IsSingleton = true)]
    internal sealed class PrescribedAdaptationManagerGlobalSettings : IPrescribedAdaptationManagerGlobalSettings
    {
        public Sideable<double?> PrescribedStartStep { get; } = new Sideable<double?>();
    }
}
