/*
 * Reads vent compensation values from units by property name. It builds a spectrum from device
 * data, center frequencies and 16-versus-24 band interpolation constants.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

public interface IVentCompensationHelper
{
    double[] GetVentCompensation(IEnumerable<Unit> units, string propertyName);
    Spectrum GetVentCompensationApplied24(DeviceData deviceData, double[] centerFrequencies, double[] interpolationConstants16Vs24Bands);
}
