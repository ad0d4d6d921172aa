namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Holds the data for a <see cref="SideableMatrixUC"/>, namely the <see cref="Ids" />
/// as well as the data for both sides as <see cref="Left"/> and <see cref="Right"/>.
/// </summary>
public class SideableHeaderedMatrixData : PhoenixLanguageAwareBase
{
    /// <summary>
    /// The ids for the <see cref="SideableMatrixUC"/>.
    /// </summary>
    public Sideable<string> Ids
    {
        get => GetBackingValue<Sideable<string>>();
        // The value is stored through SetBackingValue rather than a field, so that it goes through
        // the change notification the shared base raises.
        set => SetBackingValue(value);
    }
    /// <summary>
    /// The data for the left-hand side.
    /// </summary>
    public HeaderedMatrixData Left
    {
        get => GetBackingValue<HeaderedMatrixData>();
        // The left and right sides are separate properties, so replacing one side does not touch
        // the other.
        set => SetBackingValue(value);
    }
    /// <summary>
    /// The data for the right-hand side.
    /// </summary>
    public HeaderedMatrixData Right
    {
        get => GetBackingValue<HeaderedMatrixData>();
        set => SetBackingValue(value);
    }
}
