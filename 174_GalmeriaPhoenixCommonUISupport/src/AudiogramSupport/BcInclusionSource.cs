namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    /// <summary>
    /// Records where the choice to include bone conduction came from.
    /// </summary>
    public enum BcInclusionSource
    {
        AudiogramTool,
        ReprescriptionDialog,
        // 179's audiometric audiogram view (logged under its own name)
        Audiogram
    }
}
