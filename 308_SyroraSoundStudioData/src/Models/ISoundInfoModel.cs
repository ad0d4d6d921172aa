using System;

namespace Syrora.SoundStudio.Data.Models
{
    /// <summary>
    /// Interface for parts of the model
    /// that have to do with sounds.
    /// </summary>
    public interface ISoundInfoModel : ITitleModel
    {
        /// <summary>
        /// Unique ID that can be used by outside code.
        /// </summary>
        Guid Id { get; }
    }
}
