/*
 * Keeps the conflict status keys shown for each side, so a later check can ask whether a conflict
 * type was already presented for given sides; Reset starts over.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow
{
    public interface IOneWindowConflictResolutionHelper
    {
        /// <summary>
        /// Takes status keys per side, so left and right conflicts are kept apart.
        /// </summary>
        void SavePresentedConflicts(Sideable<IEnumerable<string>> statusKeys);

        bool WasConflictPresented(IEnumerable<StrictSide> sides, ConnectConflictType conflict);

        /// <summary>
        /// Reset the conflict resolution
        /// </summary>
        void Reset();
    }
}
