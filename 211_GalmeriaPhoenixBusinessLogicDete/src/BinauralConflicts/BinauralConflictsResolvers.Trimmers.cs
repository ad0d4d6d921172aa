using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts
{
    public partial class BinauralTrimmerConflictHandler
    {
        /// <summary>
        /// The plain trimmers at the conflicting paths, read per side through the trimmer engine.
        /// </summary>
        private Sideable<Trimmer[]> GetTrimmers(SessionData sessionData, string[] incompatibleTrimmerPaths)
        {
            return GetTrimmers<Trimmer>(sessionData, TrimmerEngine.GetTrimmers, incompatibleTrimmerPaths);
        }

        /// <summary>
        /// The matrix trimmers at the conflicting paths, read per side through the trimmer engine.
        /// </summary>
        private Sideable<MatrixTrimmer[]> GetMatrixTrimmers(SessionData sessionData, string[] incompatibleTrimmerPaths)
        {
            return GetTrimmers<MatrixTrimmer>(sessionData, TrimmerEngine.GetMatrixTrimmers, incompatibleTrimmerPaths);
        }
    }
}
