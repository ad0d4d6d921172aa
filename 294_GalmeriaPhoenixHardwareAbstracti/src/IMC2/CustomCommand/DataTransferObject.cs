/*
 * JSON shapes for calibration data, JSON-RPC errors and response curves. Json.NET maps each
 * property to the key named in its JsonProperty attribute. A curve is an ordered list of
 * frequency/output points, and DTOConverter turns it into a Spectrum.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Galmeria.Phoenix;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand.ProbeGuide;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
// using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Utilities;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand
{
    public class CalibrationsDTO
    {
        /// <summary>
        /// The wire key is the singular "calibration", even though it holds a list with at most one
        /// entry expected per side.
        /// </summary>
        [JsonProperty("calibration")]
        public List<CalibrationDTO> Calibrations { get; set; }
    }

    public class CalibrationDTO
    {
        [JsonProperty("side")]
        public string Side { get; set; }

        [JsonProperty("measurementDate")]
        public DateTime? MeasurementDate { get; set; }

        [JsonProperty("curve")]
        public RemCurve RemCurve { get; set; }
    }

    public class ErrorDTO
    {
        /// <summary>
        /// These negative codes are the error codes reserved by the JSON-RPC 2.0 specification.
        /// </summary>
        public const int InvalidRequest = -32600;
        public const int MethodNotFound = -32601;
        public const int InvalidParams = -32602;
        public const int InternalError = -32603;
        public const int ParseError = -32700;
        /// <summary>
        /// The codes from here on lie outside the JSON-RPC reserved range. The 400-series codes are
        /// probe-placement conditions.
        /// </summary>
        public const int InternalServerError = 1;
        public const int VersionUnsupported = 2;
        public const int ProbePlacementNotReady = 400;
        public const int ProbePlacementDisconnected = 401;
        public const int ProbePlacementSpeakerError = 402;
        public const int ProbePlacementProbesError = 403;

        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// Typed as object, so any JSON shape the sender puts here is accepted as it is.
        /// </summary>
        [JsonProperty("data")]
        public object Data { get; set; }
    }

    public class RemCurve
    {
        [JsonProperty("points")]
        public List<Point> Points { get; set; }
    }

    public class Point
    {
        [JsonProperty("frequency")]
        public double Frequency { get; set; }

        [JsonProperty("output")]
        public double Output { get; set; }
    }
}
