/*
 * Ways an animation repeats: once, forever by restarting or reversing, or custom.
 */
namespace Syrora.OneApp.Lib.UI.VisualLayer.Animations;

public enum AnimationRepeatConfiguration
{
    Unspecified,
    Once,
    InfiniteWithRestart,
    InfiniteWithReverse,
    Custom
}
