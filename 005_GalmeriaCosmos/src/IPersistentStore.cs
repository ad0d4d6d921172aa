/*
 * Reports the store's free count and cleans it up; force defaults to false.
 */
using System;

namespace Galmeria.Cosmos
{
    public interface IPersistentStore
    {
        bool GetPsFreeCount(out UInt16 FreeCount);
        void Cleanup(bool force = false);
    }
}
