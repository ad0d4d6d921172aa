/*
 * Supplies the placeholder option for each acoustic type whose value is unset, formed as a type
 * prefix plus ".None". For example, the hook placeholder value is "HIPC.Hook.None". Each property
 * builds a new AcousticOption on every read, so changing a returned instance does not alter later
 * ones.
 */
namespace Galmeria.Phoenix.BusinessLogic.AcousticsManager;

public static class Constants
{
    private const string NoneValue = ".None";

    public static AcousticOption UndefinedHook => new()
    {
        AcousticType = AcousticType.Hook,
        Value = "HIPC.Hook" + NoneValue
    };

    public static AcousticOption UndefinedTubing => new()
    {
        AcousticType = AcousticType.Tubing,
        Value = "HIPC.Tubing" + NoneValue
    };

    public static AcousticOption UndefinedEarpiece => new()
    {
        AcousticType = AcousticType.Earpiece,
        Value = "HIPC.Earpiece" + NoneValue
    };

    public static AcousticOption UndefinedVent => new()
    {
        AcousticType = AcousticType.Vent,
        Value = "HIPC.Vent" + NoneValue
    };

    /// <summary>
    /// The receiver placeholder uses the FittingLevel prefix, matching how ExtensionsMethods reads
    /// the receiver from the key's fitting level.
    /// </summary>
    public static AcousticOption UndefinedReceiver => new()
    {
        AcousticType = AcousticType.Receiver,
        Value = "HIPC.FittingLevel" + NoneValue
    };

    public static AcousticOption UndefinedAttachmentMethod => new()
    {
        AcousticType = AcousticType.AttachmentMethod,
        Value = "HIPC.AttachmentMethod" + NoneValue
    };
}
