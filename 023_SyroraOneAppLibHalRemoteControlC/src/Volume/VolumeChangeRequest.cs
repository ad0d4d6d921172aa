/*
 * Describes a volume and mute change for both sides and one VolumeSource. The outer class can only
 * be created through its nested Builder: callers set any of four nullable per-side values, then
 * Build packs the left and right values into two HiVolumeChangeRequest objects.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume
{
    public sealed class HiVolumeChangeRequest
    {
        public HiVolumeChangeRequest(int? requestedVolume, bool? requestedMute)
        {
            RequestedVolume = requestedVolume;
            RequestedMute = requestedMute;
        }

        public int? RequestedVolume { get; }
        public bool? RequestedMute { get; }
    }

    public sealed class VolumeChangeRequest
    {
        /// <summary>
        /// Private by default, so Build is the only way to obtain an instance.
        /// </summary>
        VolumeChangeRequest(VolumeSource source, HiVolumeChangeRequest left, HiVolumeChangeRequest right)
        {
            Source = source;
            Left = left;
            Right = right;
        }

        public VolumeSource Source { get; }

        public HiVolumeChangeRequest Left { get; }
        public HiVolumeChangeRequest Right { get; }

        public sealed class Builder
        {
            readonly VolumeSource _source;

            int? _leftVolumeRequest;
            bool? _leftMuteRequest;

            int? _rightVolumeRequest;
            bool? _rightMuteRequest;

            public Builder(VolumeSource source)
            {
                _source = source;
            }

            /// <summary>
            /// Each With method overwrites its field and returns the same builder for chaining;
            /// calling the same method again replaces the earlier value.
            /// </summary>
            public Builder WithLeftVolumeRequest(int? volume)
            {
                _leftVolumeRequest = volume;
                return this;
            }

            public Builder WithLeftMuteRequest(bool? mute)
            {
                _leftMuteRequest = mute;
                return this;
            }

            public Builder WithRightVolumeRequest(int? volume)
            {
                _rightVolumeRequest = volume;
                return this;
            }

            public Builder WithRightMuteRequest(bool? mute)
            {
                _rightMuteRequest = mute;
                return this;
            }

            /// <summary>
            /// Creates new objects from the current fields on every call, so Left and Right are
            /// never null and requests built earlier are unaffected by later With calls; values
            /// never set stay null.
            /// </summary>
            public VolumeChangeRequest Build()
            {
                var left = new HiVolumeChangeRequest(
                    _leftVolumeRequest,
                    _leftMuteRequest);
                var right = new HiVolumeChangeRequest(
                    _rightVolumeRequest,
                    _rightMuteRequest);

                return new VolumeChangeRequest(
                    _source,
                    left,
                    right);
            }
        }
    }
}
