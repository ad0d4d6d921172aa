namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// One control made of a left-ear and a right-ear item (written from its callers, 179's
    /// SideableTrimmerBasedHierarchicalUIData, which sets the sides, and FeedbackShieldBinaural, which gives the texts and
    /// raises HasLeft/HasRight).
    /// </summary>
    public abstract class SideableHierarchicalUIData : PhoenixLanguageAwareBase
    {
        public HierarchicalUIData Left { get; set; }

        public HierarchicalUIData Right { get; set; }

        public bool HasLeft => Left != null;

        public bool HasRight => Right != null;

        public abstract string GraphicKey { get; }

        public abstract string Description { get; }

        public abstract string Label { get; }
    }
}
