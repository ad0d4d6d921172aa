/*
 * Tells whether a plain trimmer or a matrix trimmer conflict can be resolved, and exposes the
 * incompatibility the handler covers.
 */
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.CommonUI.Support.ConnectDetect
{
    public interface ICanHandleTrimmerConflict
    {
        bool CanResolveConflict(Trimmer trimmer);
        bool CanResolveConflict(MatrixTrimmer trimmer);
        Incompatibility Incompatibility { get; }
    }
}
