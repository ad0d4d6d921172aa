namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Interface for serializing and deserializing json files for register requests.
    /// </summary>
    internal interface IRequestSerializer
    {
        /// <summary>
        /// Serialize the json file (body of register request).
        /// </summary>
        /// <param name="request">Information for serialize.</param>
        /// <param name="filePath">Path to store file.</param>
        void Serialize(RegisterRequest request, string filePath);

        /// <summary>
        /// Deserialize the json file (body of register request).
        /// </summary>
        /// <param name="filePath">Path of the stored file.</param>
        RegisterRequest Deserialize(string filePath);
    }
}
