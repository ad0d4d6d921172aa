namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// None is -1, so Left starts at 0 and Both is 2.
/// </summary>
public enum Side
{
    None = -1,
    Left = 0,
    Right = 1,
    Both = 2,
}
