namespace Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine;

/// <summary>
///     Kombinierte Vergleichsinformationen zwischen DDU-Paketen und Spraches-Paket im Startup.
/// </summary>
public class SpokenNotificationPackages : Sideable<SpokenNotificationPackageInformation>, IGenericDataObject
{
    /// <summary>
    ///     Festgestellte Sprach-Konflikte je Seite.
    /// </summary>
    public IEnumerable<Sideable<SpokenNotificationConflictId>>? SpokenNotificationConflicts { get; set; }
    
    /// <inheritdoc />
    public IGenericDataObject Copy() => new SpokenNotificationPackages
	{
        Left = (SpokenNotificationPackageInformation?)Left?.Copy(),
        Right = (SpokenNotificationPackageInformation?)Right?.Copy(),
        SpokenNotificationConflicts = SpokenNotificationConflicts?.Select((conflicts) => new Sideable<SpokenNotificationConflictId>
        {
            Left = conflicts.Left,
            Right = conflicts.Right
        })
    };
}
