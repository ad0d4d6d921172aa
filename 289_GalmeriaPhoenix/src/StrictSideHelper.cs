namespace Galmeria.Phoenix;

/// <summary>
/// The strict sides, for walking both ears.
/// </summary>
public static class StrictSideHelper
{
    public static StrictSide[] Sides()
    {
        return new[] { StrictSide.Left, StrictSide.Right };
    }
}
