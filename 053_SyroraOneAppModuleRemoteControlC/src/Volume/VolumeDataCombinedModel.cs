/*
 * Groups the left and right volume models of three sources (main, tinnitus, streaming) into one
 * holder whose six references cannot be reassigned.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

public sealed class VolumeDataCombinedModel
{
    public VolumeDataModel Left { get; }

    public VolumeDataModel Right { get; }

    public VolumeDataModel TinnitusLeft { get; }

    public VolumeDataModel TinnitusRight { get; }

    public VolumeDataModel StreamingLeft { get; }

    public VolumeDataModel StreamingRight { get; }

    /// <summary>
    /// Each tuple is read as (left, right), so callers must pass pairs in that order.
    /// </summary>
    public VolumeDataCombinedModel((VolumeDataModel, VolumeDataModel) main, (VolumeDataModel, VolumeDataModel) tinnitus, (VolumeDataModel, VolumeDataModel) streaming)
    {
        (Left, Right) = main;
        (TinnitusLeft, TinnitusRight) = tinnitus;
        (StreamingLeft, StreamingRight) = streaming;
    }
}
