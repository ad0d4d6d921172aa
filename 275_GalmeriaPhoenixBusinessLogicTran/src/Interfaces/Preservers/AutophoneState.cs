/*
 * Value object whose equality rests on the ProgramId and MTBalance pair; Equals, == and
 * GetHashCode all use both.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces.Preservers;

public class AutophoneState : IEquatable<AutophoneState>
{
    public ProgramId? ProgramId { get; set; }

    public string? MTBalance { get; set; }

    public virtual bool Equals(AutophoneState? other)
    {
        return other is not null &&
               ProgramId == other.ProgramId &&
               MTBalance == other.MTBalance;
    }

    public override bool Equals(object? obj)
    {
        // The as cast turns any argument that is not an AutophoneState into null, so Equals
        // returns false.
        return Equals(obj as AutophoneState);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(ProgramId, MTBalance);
    }

    /// <summary>
    /// A null left side equals only a null right side; otherwise the typed Equals returns false for
    /// a null right side.
    /// </summary>
    public static bool operator ==(AutophoneState s1, AutophoneState s2) => s1 is null ? s2 is null : s1.Equals(s2);

    public static bool operator !=(AutophoneState s1, AutophoneState s2) => !(s1 == s2);
}
