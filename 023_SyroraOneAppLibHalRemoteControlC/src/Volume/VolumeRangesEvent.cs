/*
 * Event carrying the main, tinnitus and streaming volume ranges of one side, with a lookup that
 * picks the range for a VolumeSource.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume
{
    public sealed class VolumeRangesEvent : HiEvent
    {
        public VolumeRangesEvent(
            Side side,
            VolumeRanges main,
            VolumeRanges tinnitus,
            VolumeRanges streaming) : base(side)
        {
            Main = main;
            Tinnitus = tinnitus;
            Streaming = streaming;
        }

        /// <summary>
        /// Main volume range value.
        /// </summary>
        public VolumeRanges Main { get; }

        /// <summary>
        /// Tinnitus volume range value.
        /// </summary>
        public VolumeRanges Tinnitus { get; }

        /// <summary>
        /// Streaming volume range value.
        /// </summary>
        public VolumeRanges Streaming { get; }

        /// <summary>
        /// Streaming and Tinnitus map to their own ranges; Main and any other value, such as an
        /// undefined number cast to VolumeSource, fall back to Main.
        /// </summary>
        public VolumeRanges GetBySource(VolumeSource source)
        {
            return source switch
            {
                VolumeSource.Streaming => Streaming,
                VolumeSource.Tinnitus => Tinnitus,
                VolumeSource.Main or _ => Main,
            };
        }
    }
}
