/*
 * Immutable flag telling whether volume is merged, with equality, hashing and text all based on
 * that flag alone.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume
{
    public sealed class WatchVolumeSplit
    {
        public WatchVolumeSplit(bool isMerged)
        {
            IsMerged = isMerged;
        }

        public bool IsMerged { get; }

        public override string ToString()
        {
            return $"{IsMerged} #{GetHashCode()}";
        }

        public override int GetHashCode()
        {
            return IsMerged.GetHashCode();
        }

        public override bool Equals(object? obj)
        {
            if (obj is not WatchVolumeSplit objA)
                return false;

            // The type test rejects null and other types before the flags are compared.
            return IsMerged == objA.IsMerged;
        }
    }
}
