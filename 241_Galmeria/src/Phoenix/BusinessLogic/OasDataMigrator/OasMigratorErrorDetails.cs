/*
 * Describes one migration error for a session: its type, message, session id and date.
 */
using System;
using Galmeria.Office.DataProvider;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator;

public class OasMigratorErrorDetails
{
    public OasMigratorErrorType ErrorType { get; set; }
    public ISessionId SessionId { get; set; }
    public string ErrorMessage { get; set; }
    /// <summary>
    /// Defaults to DateTime.MinValue when no session date is set.
    /// </summary>
    public DateTime SessionDate { get; set; } = DateTime.MinValue;
}
