namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

/// <summary>
/// Whether two instrument keys can be fitted together, or the first reason they cannot.
/// </summary>
public enum CofittableStatus
{
    /// <summary>
    /// The given Keys are cofittable.
    /// </summary>
    Cofittable,

    /// <summary>
    /// The given Keys have a different product model.
    /// </summary>
    DifferentProductModel,

    /// <summary>
    /// The given Keys have a different major version.
    /// </summary>
    DifferentMajorVersion,
    // Names callers use
    DifferentMinorVersion = 10,
    // 179's one-window notifications: a pair of another product model in a compatible family group (235's AreCofittable
    // reports a different product model as the minor difference) and a pair the model says cannot be fitted together (major)
    CompatibleFamilyGroup = DifferentMinorVersion,
    NonCompatibleFamilyGroup = DifferentMajorVersion,
    // 179's DetectConnectOneWindowViewModel logs a demo-flex pair whose firmware does not match (a status of its own)
    FirmwareMismatch = 11,
}
