/*
 * Exposes only a getter for the REM procedure, with no setter.
 */
namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface IAutoFitRemProcedureProvider
    {
        BusinessLogic.AutoFit.RemProcedure GetRemProcedure();
    }
}
