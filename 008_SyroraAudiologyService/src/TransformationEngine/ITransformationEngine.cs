using Galmeria.Phoenix;
using Galmeria.Phoenix.HalDataTypes;

namespace Syrora.AudiologyService.TransformationEngine
{
    public interface ITransformationEngine
    {
        /// <summary>
        /// Exports each side separately and returns device data for the left and right side.
        /// </summary>
        Sideable<DeviceData> ExportSideableDeviceData(ExportSideableDeviceDataParameters parameters);
        /// <summary>
        /// Exports only the side given in the parameters' Side.
        /// </summary>
        DeviceData ExportDeviceData(ExportDeviceDataParameters parameters);
        /// <summary>
        /// Returns the transformed data together with any binaural settings that conflict between
        /// the two sides.
        /// </summary>
        ImportDeviceDataResult ImportDeviceData(ImportDeviceDataParameters parameters);

        /// <summary>
        /// Returns whether the data is valid, returns false otherwise.
        /// </summary>
        bool AreDataValid(DeviceData deviceData);

        /// <summary>
        /// Returns normalized device data.
        /// </summary>
        DeviceData NormalizeDeviceData(DeviceData deviceData);
    }
}
