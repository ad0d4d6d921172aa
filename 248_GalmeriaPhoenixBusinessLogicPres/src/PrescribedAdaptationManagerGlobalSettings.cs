namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// The adaptation manager's prescribed global settings. The prescription prescribes no start step for the adaptation
    /// (no prescriber of the AdaptationManagerGlobal unit's StartStep): none is available on either side, and the
    /// progress validation computes the progress from the end step only.
    /// </summary>
    [Export(typeof(IPrescribedAdaptationManagerGlobalSettings), IsSingleton = true)]
    internal sealed class PrescribedAdaptationManagerGlobalSettings : IPrescribedAdaptationManagerGlobalSettings
    {
        public Sideable<double?> PrescribedStartStep { get; } = new Sideable<double?>();
    }
}
