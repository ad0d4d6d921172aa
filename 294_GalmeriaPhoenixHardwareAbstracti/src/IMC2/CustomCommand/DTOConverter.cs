/*
 * Extension methods that convert between the JSON transfer objects exchanged with the IMC module
 * and the in-process REM types, in both directions. Incoming DTOs become target info, targets,
 * calibrations, request info and probe-guide settings. Outgoing target parameters, prescription
 * data and target data become DTOs. On the wire a curve is a list of frequency/output points,
 * while a Spectrum holds parallel Frequencies and Values arrays; GetSpectrum and GetRemCurve
 * convert between the two. Side strings go through GetStrictSide, which matches them against
 * StrictSide names ignoring case and throws for anything else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand.ProbeGuide;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
// using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.Utilities;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2.CustomCommand
{
    public static class DTOConverter
    {
        /// <summary>
        /// Null-conditional access means a null DTO or a null definitions array gives a
        /// RemTargetInfo whose TargetDefinitions is null instead of throwing.
        /// </summary>
        public static RemTargetInfo ToRemTargetInfo(this TargetInfoDTO targetInfoDTO)
        {
            return new RemTargetInfo
            {
                TargetDefinitions = targetInfoDTO?.TargetDefinitions?.Select(a => ToTargetDefinition(a)).ToArray()
            };
        }

        /// <summary>
        /// An unrecognised side throws ArgumentException from GetStrictSide. A missing curve, or a
        /// curve without points, leaves Spectrum null.
        /// </summary>
        public static RemTarget ToRemTarget(this TargetDTO targetDTO, int inputLevel, string side)
        {
            return new RemTarget
            {
                InputLevel = inputLevel,
                Side = GetStrictSide(side),
                Spectrum = GetSpectrum(targetDTO.TargetCurve),
            };
        }

        /// <summary>
        /// Builds a per-side pair from a flat calibration list. A null DTO or null list gives a
        /// Sideable with neither side set. If several entries name the same side, the last one
        /// wins.
        /// </summary>
        public static Sideable<RemCalibration> ToRemCalibration(this CalibrationsDTO dto)
        {
            Sideable<RemCalibration> sideable = new Sideable<RemCalibration>();
            IEnumerable<CalibrationDTO> calibrations = dto?.Calibrations;
            foreach (CalibrationDTO calibrationDTO in calibrations ?? Enumerable.Empty<CalibrationDTO>())
            {
                // An entry whose side string is not a StrictSide name throws here and aborts the
                // whole conversion. Any StrictSide value other than Left or Right is passed over
                // by the switch.
                switch (GetStrictSide(calibrationDTO.Side))
                {
                    case StrictSide.Left:
                        // This resolves to the private CalibrationDTO overload, not to this
                        // method, because the argument is a single CalibrationDTO.
                        sideable.Left = ToRemCalibration(calibrationDTO);
                        break;
                    case StrictSide.Right:
                        sideable.Right = ToRemCalibration(calibrationDTO);
                        break;
                }
            }

            return sideable;
        }

        /// <summary>
        /// Copies each field one to one; the JSON key names come from the JsonProperty attributes
        /// on TargetParametersDTO.
        /// </summary>
        public static TargetParametersDTO ToTargetParametersDTO(this RemTargetParameters parameters)
        {
            return new TargetParametersDTO
            {
                BinauralFitting = parameters.BinauralFitting,
                CircuitType = parameters.CircuitType,
                ClientType = parameters.ClientType,
                CompressionThreshold = parameters.CompressionThreshold,
                CompressionSpeed = parameters.CompressionSpeed,
                Experience = parameters.Experience,
                InputLevel = parameters.InputLevel,
                Language = parameters.Language,
                Limiting = parameters.Limiting,
                ProgramType = parameters.ProgramType,
                Rationale = parameters.Rationale,
                ReferenceOrientation = parameters.ReferenceOrientation,
                ReferencePosition = parameters.ReferencePosition,
                Side = parameters.Side,
                UseBC = parameters.UseBC,
                VerificationSignal = parameters.VerificationSignal
            };
        }

        /// <summary>
        /// Converts RemSetPrescriptionData to JSON object passed over Module API.
        /// </summary>
        /// <param name="prescriptionData">The prescription data to convert.</param>
        /// <returns>Object ready to be passed to IMC module.</returns>
        public static RemSetPrescriptionDataDTO ToRemSetPrescriptionDataDTO(this RemSetPrescriptionData prescriptionData)
        {
            return new RemSetPrescriptionDataDTO
            {
                SupportedRationales = prescriptionData.SupportedRationales,
                SupportedLevels = prescriptionData.SupportedLevels,
                SupportedTargetTypes = prescriptionData.SupportedTargetTypes
            };
        }

        /// <summary>
        /// Converts RemSetTargetData to JSON object passed over Module API.
        /// </summary>
        /// <param name="targetData">The target data to convert.</param>
        /// <returns>Object ready to be passed to IMC module.</returns>
        public static SetTargetDataDTO ToRemSetTargetDataDTO(this RemSetTargetData targetData)
        {
            // Keeps only audiograms that have at least one non-empty AC, BC or UCL curve. For
            // example, of three audiograms where one has all three curves null or empty, two are
            // sent. A non-empty HLSPLConversion on its own does not keep an audiogram.
            var filteredAudiograms = new List<RemRequestAudiogram>();
            filteredAudiograms.AddRange(targetData.Audiograms.Where(a =>
                (a.AC != null && !a.AC.IsEmpty()) ||
                (a.BC != null && !a.BC.IsEmpty()) ||
                (a.UCL != null && !a.UCL.IsEmpty())));

            var setTargetDataDTO = new SetTargetDataDTO
            {
                Audiograms = filteredAudiograms.Any() ? new RemAudiogramDTO[filteredAudiograms.Count()] : null,
                Targets = new SetTargetDTO[targetData.Targets.Count],
                Rationale = targetData.Rationale,
                TargetType = targetData.TargetType,
            };

            // This indexes the filtered list, not targetData.Audiograms, because filtering shifts
            // positions.
            for (int i = 0; i < filteredAudiograms.Count(); i++)
            {
                setTargetDataDTO.Audiograms[i] = new RemAudiogramDTO
                {
                    AudiogramAC = GetRemCurve(filteredAudiograms[i].AC),
                    AudiogramBC = GetRemCurve(filteredAudiograms[i].BC),
                    AudiogramUCL = GetRemCurve(filteredAudiograms[i].UCL),
                    Side = filteredAudiograms[i].Side,
                    HLSPLConversion = GetRemCurve(filteredAudiograms[i].HLSPLConversion),
                };
            }

            for (int i = 0; i < targetData.Targets.Count; i++)
            {
                setTargetDataDTO.Targets[i] = new SetTargetDTO
                {
                    Curve = GetRemCurve(targetData.Targets[i].Curve),
                    Level = targetData.Targets[i].Level,
                    Side = targetData.Targets[i].Side,
                };
            }

            return setTargetDataDTO;
        }

        /// <summary>
        /// Converts RequestTargetInfoDTO JSON object to C# object.
        /// </summary>
        /// <param name="requestTargetDTO">The DTO to convert.</param>
        /// <returns>POCO object.</returns>
        public static RequestTargetInfo ToRequestTargetInfo(this RequestTargetInfoDTO requestTargetDTO)
        {
            // Each side flag is true when the sides array contains that side's name, ignoring
            // case. For example, ["LEFT", "right"] sets both flags, and ["centre"] sets neither
            // without an error.
            return new RequestTargetInfo
            {
                Rationale = requestTargetDTO.Rationale,
                Levels = requestTargetDTO.Levels,
                Sides = new Sideable<bool>
                {
                    Left = requestTargetDTO.Sides.Select(side => side.ToLower()).Contains(StrictSide.Left.ToString().ToLower()),
                    Right = requestTargetDTO.Sides.Select(side => side.ToLower()).Contains(StrictSide.Right.ToString().ToLower())
                },
                TargetType = requestTargetDTO.TargetType,
                Reug = GetSpectrum(requestTargetDTO.Reug),
                ReugReferenceOrientation = requestTargetDTO.ReugReferenceOrientation
            };
        }

        /// <summary>
        /// Copies the placement threshold and the distance limits unchanged into the probe-guide
        /// configuration.
        /// </summary>
        public static ProbeGuideConfig ToProbeTubeConfig(this PrepareProbeGuideDTO probeGuideDTO)
        {
            return new ProbeGuideConfig
            {
                ProperPlacementThreshold = probeGuideDTO.ProperPlacementThreshold,
                MinDistance = probeGuideDTO.MinDistance,
                MaxDistance = probeGuideDTO.MaxDistance
            };
        }

        /// <summary>
        /// A null definition entry gives a TargetDefinition with a null RationaleName.
        /// </summary>
        private static TargetDefinition ToTargetDefinition(this TargetDefinitionDTO targetDefinitionDTO)
        {
            return new TargetDefinition
            {
                RationaleName = targetDefinitionDTO?.RationaleName,
            };
        }

        /// <summary>
        /// An invalid side throws through GetStrictSide. A missing curve gives a null
        /// CalibrationSpectrum.
        /// </summary>
        private static RemCalibration ToRemCalibration(this CalibrationDTO calibrationDTO)
        {
            return new RemCalibration
            {
                Side = GetStrictSide(calibrationDTO.Side),
                MeasurementDate = calibrationDTO?.MeasurementDate,
                CalibrationSpectrum = GetSpectrum(calibrationDTO.RemCurve),
            };
        }

        /// <summary>
        /// Compares lowercased enum names with the lowercased input, so "Left", "LEFT" and "left"
        /// all map to StrictSide.Left. A null or unmatched string reaches the throw.
        /// </summary>
        private static StrictSide GetStrictSide(string side)
        {
            foreach (StrictSide enumValue in Enum.GetValues(typeof(StrictSide)))
            {
                if (enumValue.ToString().ToLower() == side?.ToLower())
                {
                    return enumValue;
                }
            }

            throw new ArgumentException("Provided side is incorrect");
        }

        /// <summary>
        /// Splits the points into parallel arrays in their original order. For example, points
        /// (250, 60) and (500, 65) give Frequencies [250, 500] and Values [60, 65]. An empty point
        /// list gives a Spectrum with empty arrays, not null.
        /// </summary>
        private static Spectrum GetSpectrum(RemCurve curve)
        {
            if (curve?.Points == null)
            {
                return null;
            }

            int samples = curve.Points.Count;
            var frequencies = new double[samples];
            var levels = new double[samples];

            for (int i = 0; i < samples; i++)
            {
                Point point = curve.Points[i];
                frequencies[i] = point.Frequency;
                levels[i] = point.Output;
            }

            return new Spectrum
            {
                Frequencies = frequencies,
                Values = levels
            };
        }

        private static RemCurve GetRemCurve(Spectrum spectrum)
        {
            // A missing spectrum and an empty one both become null, so they look the same on the
            // wire.
            if (spectrum?.Values == null || !spectrum.Values.Any())
            {
                return null;
            }

            var result = new RemCurve
            {
                Points = new List<Point>(),
            };

            // The loop length comes from Values, so Frequencies must have at least as many
            // entries, or indexing it throws.
            for (int i = 0; i < spectrum.Values.Length; i++)
            {
                result.Points.Add(new Point
                {
                    Frequency = spectrum.Frequencies[i],
                    Output = spectrum.Values[i]
                });
            }

            return result;
        }
    }
}
