using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Writes every image contained in a package. The outcome is reported through
    /// IWriteImageCallbacks, so the finished task alone does not mean success.
    /// </summary>
    public interface IWriteImageManager
    {
        /// <summary>
        /// Writes an image to the specified port. If the update package contains multiple images, then all images will be written.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="package"></param>
        /// <param name="callbacks"></param>
        Task WriteImageAsync(string sessionId, string port, UpdatePackage package, IWriteImageCallbacks callbacks);
    }
}
