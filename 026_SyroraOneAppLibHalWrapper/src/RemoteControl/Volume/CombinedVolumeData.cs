using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume
{
    /// <summary>
    /// Represents combined view of volume tracker volume settings and tinnitus volume settings.
    /// Information about exact volume type is required to set volume to hearing instruments.
    /// </summary>
    /// <param name="Main">Main <see cref="VolumeData"/> from volume tracker.</param>
    /// <param name="Tinnitus">Tinnitus <see cref="VolumeData"/> from volume tracker.</param>
    public sealed record CombinedVolumeData(VolumeData? Main = null, VolumeData? Tinnitus = null)
    {
        /// <summary>
        /// Returns the volume stored for the given source. Any source other than Main or Tinnitus
        /// returns null, as does a slot that was never set.
        /// </summary>
        public VolumeData? GetBySource(VolumeSource source)
        {
            return source switch
            {
                VolumeSource.Main => Main,
                VolumeSource.Tinnitus => Tinnitus,
                _ => null
            };
        }
    }
}
