namespace Syrora.SoundStudio.UI.Controls
{
    /// <summary>
    /// The size classes of the window the layout adapts to, from smallest to largest.
    /// </summary>
    public enum AdaptiveLayoutSize
    {
        Tiny,
        Small,
        Medium,
        Normal,
        Large,

        /// <summary>The split view's own layout class, wider than any window size class.</summary>
        SplitView,
    }

    /// <summary>
    /// The conditions on the current size class a layout binding can test.
    /// </summary>
    public enum AdaptiveLayoutProperty
    {
        Size,
        AtLeastSmall,
        AtLeastNormal,
        AtLeastMedium,
        AtLeastLarge,
        AtMostSmall,
        AtMostNormal,
        AtMostMedium,
        AtMostLarge,
        LessThanSmall,
        LessThanNormal,
        LessThanMedium,
        LessThanLarge,
        MoreThanSmall,
        MoreThanNormal,
        MoreThanMedium,
        MoreThanLarge,
    }
}
