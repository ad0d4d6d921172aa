using System;

namespace Galmeria.Phoenix.GenieViews.InstructionVideos;

/// <summary>
/// Video support interface
/// </summary>
public interface IInstructionVideosSupport
{
    /// <summary>
    /// Count of video files for videos in the configuration file that are present in the video folder.
    /// </summary>
    int VideoFilesCount();

    /// <summary>
    /// Count of video files, in the configuration file, for the given category that are present in the video folder.
    /// </summary>
    /// <param name="category">Video category</param>
    int VideoFilesCount(VideoCategory category);

    /// <summary>
    /// Create a video URI with the given fileId, if the video file exists, null otherwise.
    /// </summary>
    /// <param name="fileId">FileId of the video</param>
    Uri CreateVideoUri(string fileId);

    /// <summary>
    /// Whether a video file with the given file id exists or not
    /// </summary>
    /// <param name="fileId">FileId of the video</param>
    bool VideoExists(string fileId);

    /// <summary>
    /// Returns whether the configuration file exists
    /// </summary>
    bool ConfigurationFileExist { get; }
}
