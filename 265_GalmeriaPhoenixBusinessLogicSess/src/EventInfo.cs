/*
 * Lists the outcomes an event can report: no error, unsupported data version, or data error.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    internal enum EventInfo
    {
        NoError = 0,
        DataVersionNotSupported = 1,
        DataError = 2,
    }
}
