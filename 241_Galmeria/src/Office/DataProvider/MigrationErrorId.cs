/*
 * Reasons a migration can fail: bad action id, bad session, an exception, or unsupported module
 * id.
 */
namespace Galmeria.Office.DataProvider
{
    public enum MigrationErrorId
    {
        InvalidActionId,
        InvalidSession,
        MigrationException,
        UnsupportedModuleId
    }
}
