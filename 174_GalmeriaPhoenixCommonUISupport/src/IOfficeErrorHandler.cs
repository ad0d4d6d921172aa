/*
 * Pairs a CanHandle test for an office error with Execute. Execute takes the error, the connection
 * key, whether recovery is possible, a retry id and a source.
 */
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface IOfficeErrorHandler
{
    bool CanHandle(OfficeError officeError);

    void Execute(OfficeError officeError, OfficeConnectionKey key, bool canRecover, string retryId, string source);
}
