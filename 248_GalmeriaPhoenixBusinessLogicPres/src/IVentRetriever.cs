using System.Linq;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.EarpieceDeviceDatabaseCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Constants;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.EarPieceDtos;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Vent retriever interface.
    /// </summary>
    internal interface IVentRetriever
    {
        /// <summary>
        /// Determines whether the current vent retriever implementation supports the vent
        /// size tolerance that was introduced with 2.0.
        /// </summary>
        bool SupportsVentPrescriptionTolerance { get; }

        /// <summary>
        /// Retrieves the vent corresponding to the provided vent size and ear piece.
        ///
        /// Impl-Note: in the absence of a matching vent, UnavailableVentException should
        /// be thrown.
        /// </summary>
        /// <param name="ventSize">Vent size calculated by the Query Engine.</param>
        /// <param name="earPiece">Earpiece type - mould or dome</param>
        /// <param name="hipcConfiguration">Instrument key from QE</param>
        /// <returns>Vent part number</returns>
        string GetVent(double ventSize, string earPiece, HipcConfiguration hipcConfiguration);
    }
}
