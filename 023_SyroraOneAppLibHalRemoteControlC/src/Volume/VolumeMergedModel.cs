using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume
{
    public sealed record VolumeMergedModel(
        VolumeData Left,
        VolumeData Right,
        Side? LastUpdatedSide = null)
    {
        /// <summary>
        /// Starts both sides as VolumeData.Empty, so neither side is null and MonauralMuted is
        /// false until a side is set to null.
        /// </summary>
        public VolumeMergedModel() : this(VolumeData.Empty, VolumeData.Empty)
        {
        }

        /// <summary>
        /// Mute state if every instrument is muted, or one of them is muted if it's a mono pair.
        /// </summary>
        public bool AllMuted => BothMuted() || MonauralMuted();

        public bool HasBinauralData => Left != null && Right != null;

        /// <summary>
        /// Returns volume data of specified side. If not found – empty volume data is returned.
        /// </summary>
        /// <param name="side">Side to retrieve.</param>
        public VolumeData GetBySide(Side side)
        {
            // Any value other than Left, including undefined enum values, returns Right.
            return side switch
            {
                Side.Left => Left,
                Side.Right or _ => Right,
            };
        }

        bool BothMuted()
        {
            return Left?.IsMuted == true && Right?.IsMuted == true;
        }

        bool MonauralMuted()
        {
            // The XOR holds only when exactly one side is null; then the present side's mute
            // decides the result.
            return (Left == null) ^ (Right == null)
                && (Left?.IsMuted == true || Right?.IsMuted == true);
        }
    }
}
