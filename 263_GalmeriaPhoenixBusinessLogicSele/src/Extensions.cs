/*
 * Keeps per-session incompatible-programs data in the session's temporary data under one fixed
 * key, stored as a binaural value. It gives get, set, get-or-create and clear operations over that
 * entry. It also defines the stored type, which holds removed programs per side and a per-side
 * flag.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    internal static class Extensions
    {
        const string TemporaryIncompatibleProgramsDataKey = "IncompatibleProgramsData";

        /// <summary>
        /// Throws for a null session and creates the temporary-data container lazily, so the later
        /// reads have a store to use.
        /// </summary>
        static void ValidateSessionData(this SessionData sessionData)
        {
            if (sessionData is null)
                throw new ArgumentNullException(nameof(sessionData));
            if (sessionData.TemporaryData == null)
                sessionData.TemporaryData = new GenericSystemData();
        }

        public static IncompatibleProgramsData GetIncompatibleProgramsData(this SessionData sessionData)
        {
            sessionData.ValidateSessionData();
            // This is a direct cast, so a value of another type stored under the key throws
            // InvalidCastException.
            return (IncompatibleProgramsData)sessionData.TemporaryData.GetBinauralValue(TemporaryIncompatibleProgramsDataKey);
        }

        public static void SetIncompatibleProgramsData(this SessionData sessionData, IncompatibleProgramsData data)
        {
            // No validation happens here, so TemporaryData must already exist. GetOrCreate
            // guarantees this because its Get call runs first.
            sessionData.TemporaryData.SetBinauralValue(data, TemporaryIncompatibleProgramsDataKey);
        }

        public static IncompatibleProgramsData GetOrCreateIncompatibleProgramsData(this SessionData sessionData)
        {
            IncompatibleProgramsData data = sessionData.GetIncompatibleProgramsData();
            if (data is null)
            {
                // A fresh entry starts with empty program arrays on both sides and a default
                // per-side flag, and it is stored at once.
                data = new IncompatibleProgramsData
                {
                    RemovedPrograms = new Sideable<ProgramSetup[]>() { Left = [], Right = [] },
                    UsesSessionData = new Sideable<bool>()
                };
                sessionData.SetIncompatibleProgramsData(data);
            }
            return data;
        }

        public static void ClearIncompatibleProgramsData(this SessionData sessionData)
        {
            var tempData = sessionData.TemporaryData;
            // Without a temporary-data container there is nothing to remove, so the call does
            // nothing.
            if (tempData is null)
                return;
            tempData.RemoveBinauralValue(TemporaryIncompatibleProgramsDataKey);
        }
    }

    internal class IncompatibleProgramsData : IGenericDataObject
    {
        public Sideable<ProgramSetup[]> RemovedPrograms { get; set; }
        public Sideable<bool> UsesSessionData { get; set; }

        /// <summary>
        /// Copy rebuilds each side's program array element by element. UsesSessionData stays null
        /// when it is null.
        /// </summary>
        public IGenericDataObject Copy()
        {
            var copy = new IncompatibleProgramsData();
            copy.RemovedPrograms = RemovedPrograms.Select(x => x.Select(y => y.Copy()).ToArray());
            copy.UsesSessionData = UsesSessionData?.Select(x => x);
            return copy;
        }
    }
}
