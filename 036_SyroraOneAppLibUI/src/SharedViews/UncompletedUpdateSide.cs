/*
 * Which side, left, right or both, has an update not yet completed.
 */
namespace Syrora.OneApp.Lib.UI.SharedViews;

public enum UncompletedUpdateSide
{
    Left,
    Right,
    Both
}
