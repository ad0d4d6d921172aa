/*
 * Declares a validation of source and target session strings, each paired with a side.
 */
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine
{
    public interface IValidation
    {
        bool Validate(string sourceSession, StrictSide sourceSide, string targetSession, StrictSide targetSide);
    }
}
