/*
 * Builds the curve data shown for Verifit measurements: audiogram curves per side, measurement
 * results holding their spectra, the responses that list which curve types changed, and target
 * curves. Each incoming output becomes VerifitSpectrum entries whose VerifitSpectrumType depends
 * on the input level (MPO or not) and on whether the measurement is a verification or an initial
 * one. The multi-output path first cleans the restored results from the context and then merges
 * the new spectra in, keeping one result per level and side. Cleanup drops MPO preview curves and
 * stale initial curves, removes raw MPO curves, and renames the old target to TargetDefault. The
 * private helpers edit the lists and spectrum objects they are given in place, so the order of the
 * cleanup steps in ConstructMeasurementData matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// Exported as a singleton, so all importers share one instance; apart from the logger it keeps
    /// no state between calls.
    /// </summary>
    [Export(typeof(IGraphEngine), IsSingleton = true)]
    internal class GraphEngine : IGraphEngine, ILoggable
    {
        /// <summary>
        /// The <see cref="ILogging"/> this instance uses
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// The imported default public constructor for MEF.
        /// </summary>
        /// <param name="logging">The <see cref="ILogging"/> to use for logging</param>
        [ImportingConstructor]
        public GraphEngine([Instance(IsOptional = true)] ILogging<GraphEngine> logging = null)
        {
            // Logging stays null when no logger is supplied, since the import is optional.
            Logging = logging;
        }

        /// <inheritdoc/>
        public Sideable<VerifitSpectrum[]> ConstructAudiogramData(MeasurementOutput[] outputs,
            Sideable<VerifitSpectrum[]> restoredAudiograms, StrictSide[] sides)
        {
            // Each requested side is handled on its own: the first output for that side supplies
            // both curves, and a side with no output adds nothing.
            foreach (StrictSide side in sides)
            {
                Spectrum initialAudiogram = outputs.FirstOrDefault(m => m.Side == side)?.SplUcl;
                if (initialAudiogram != null)
                {
                    // The UCL curve is tagged InitialMeasurementUcl only when that output's Ucl
                    // has values; a null Ucl or an empty Values set tags it
                    // VerificationUncomfortableLoudness instead.
                    AddAudiogramCurve(restoredAudiograms, side,
                        outputs.FirstOrDefault(m => m.Side == side)?.Ucl?.Values.Any() != true
                            ? VerifitSpectrumType.VerificationUncomfortableLoudness
                            : VerifitSpectrumType.InitialMeasurementUcl, initialAudiogram);
                }

                Spectrum targetAudiogram = outputs.FirstOrDefault(m => m.Side == side)?.SplThreshold;
                if (targetAudiogram != null)
                {
                    AddAudiogramCurve(restoredAudiograms, side, VerifitSpectrumType.Threshold,
                        targetAudiogram);
                }
            }

            // When no restored audiograms were passed in, an empty array is returned for each
            // side.
            return restoredAudiograms ?? new Sideable<VerifitSpectrum[]>
            {
                Left = Array.Empty<VerifitSpectrum>(),
                Right = Array.Empty<VerifitSpectrum>()
            };
        }

        /// <inheritdoc/>
        public MeasurementData ConstructMeasurementData(MeasurementOutput[] outputs, MeasurementContext context)
        {
            // Restored results first lose their MPO preview curves on the measured sides; the copy
            // made into results below is the working list that every later step edits.
            List<VerifitMeasurementResult> restoredResults =
                RemoveMpoLivePreview(context.PreviousResults, context.Sides);

            var updatedCurves = new List<VerifitSpectrumType>();
            var measurementResponses = new List<MeasurementResponse>();
            var results = new List<VerifitMeasurementResult>(restoredResults);

            // Earlier initial curves are cleared only for a Continue measurement that has restored
            // results; other measurement types skip this step.
            if (context.Type == MeasurementType.Continue && restoredResults.Count > 0)
            {
                foreach (StrictSide side in context.Sides)
                {
                    // results is copied with ToList before iterating, because
                    // RemoveInitialMeasurements can remove an entry from results, and changing a
                    // List while enumerating it throws.
                    results.ToList().ForEach((VerifitMeasurementResult previousResult) =>
                    {
                        // Only a restored result whose level is both preferred and re-measured
                        // now, on this side, loses its initial curves. Levels are matched by their
                        // name, as stored in InputLevelKey.
                        if (context.PreferredLevels.Any(c => c.ToLevelName() == previousResult.InputLevelKey)
                            && outputs.Any(o => o.InputLevel.ToLevelName() == previousResult.InputLevelKey && o.Side == side)
                            && previousResult.Side == side
                        )
                        {
                            if (previousResult.Measurements.Any(m =>
                                    m.SpectrumType == VerifitSpectrumType.InitialMeasurement))
                            {
                                RemoveInitialMeasurements(results, previousResult.InputLevelKey, side);
                            }
                        }
                    });
                }
            }

            // These run before the new outputs are merged: each matching result loses its raw MPO
            // curve and has its old Target renamed TargetDefault, so the previous target survives
            // beside the new Target added afterwards.
            RemoveOldMpoData(outputs, results);
            RemoveOldTargetData(outputs, results);

            // updatedCurves is shared by every output and never cleared, so each response's
            // SpectrumTypes holds this output's curve types plus those of every earlier output.
            foreach (MeasurementOutput output in outputs)
            {
                AddMeasurementsToMeasurementData(measurementResponses, results, context, output, updatedCurves);
            }

            return new MeasurementData
            {
                MeasurementResponses = measurementResponses.ToArray(),
                MeasurementResults = results.ToArray()
            };
        }

        /// <inheritdoc/>
        public MeasurementData ConstructMeasurementData(MeasurementBase output, bool isVerificationMeasurement)
        {
            var measurements = new List<VerifitSpectrum>();
            var updatedCurves = new List<VerifitSpectrumType>();
            // Each spectrum that is present becomes one measurement and its type is recorded for
            // the response; null spectra are skipped, so the result holds zero to three curves.
            if (output.Ltass != null)
            {
                VerifitSpectrumType verifitSpectrumType = VerifitSpectrumType.Ltass;
                // On an MPO input level the LTASS curve keeps type Ltass whatever the verification
                // flag; other levels get VerificationMeasurement or InitialMeasurement.
                if (!ClfsConfiguration.IsMpoMeasurement(output.InputLevel))
                {
                    verifitSpectrumType = isVerificationMeasurement
                        ? VerifitSpectrumType.VerificationMeasurement
                        : VerifitSpectrumType.InitialMeasurement;
                }

                AddMeasurementAndSpectrumType(measurements, updatedCurves, output.Ltass, verifitSpectrumType);
            }

            if (output.Percentile30 != null)
            {
                VerifitSpectrumType verifitSpectrumType = isVerificationMeasurement
                    ? VerifitSpectrumType.VerificationPercentile30
                    : VerifitSpectrumType.Percentile30;
                AddMeasurementAndSpectrumType(measurements, updatedCurves, output.Percentile30, verifitSpectrumType);
            }

            if (output.Percentile99 != null)
            {
                VerifitSpectrumType verifitSpectrumType = isVerificationMeasurement
                    ? VerifitSpectrumType.VerificationPercentile99
                    : VerifitSpectrumType.Percentile99;
                AddMeasurementAndSpectrumType(measurements, updatedCurves, output.Percentile99, verifitSpectrumType);
            }

            var response = new MeasurementResponse
            {
                LevelKey = output.InputLevel.ToLevelName(),
                Side = output.Side,
                SpectrumTypes = updatedCurves.ToArray()
            };

            // Nothing is merged with earlier results here: the returned data holds exactly one
            // response and one result for this single output.
            var result = new VerifitMeasurementResult
            {
                InputLevelKey = output.InputLevel.ToLevelName(),
                Side = output.Side,
                Slot = output.Slot,
                Measurements = measurements.ToArray()
            };

            return new MeasurementData
            {
                MeasurementResponses = new[] { response },
                MeasurementResults = new[] { result }
            };
        }

        /// <inheritdoc/>
        public MeasurementData ConstructTargetData(MeasurementOutput[] outputs, MeasurementContext context)
        {
            var measurementResponses = new List<MeasurementResponse>();
            var results = new List<VerifitMeasurementResult>();
            // Pairs each distinct input level with each context side, so two levels and two sides
            // give four pairs; outputs on sides missing from the context are never read.
            foreach (var data in outputs.Select(c => c.InputLevel).Distinct().ToList().SelectMany(level => context.Sides.Select(contextSide => new
                     {
                         level,
                         contextSide
                     })).ToList())
            {
                // Only outputs with a target for this exact level and side count; a pair with none
                // produces neither a response nor a result.
                MeasurementOutput[] validOutputs = outputs
                    .Where(c => c.Target != null && c.Side == data.contextSide && c.InputLevel == data.level).ToArray();
                if (validOutputs.Any())
                {
                    // The response lists a single type, TargetMpo for an MPO level and Target
                    // otherwise, while the result holds one curve per matching output with that
                    // same type.
                    bool isMpo = ClfsConfiguration.IsMpoMeasurement(data.level);
                    var types = new List<VerifitSpectrumType>();
                    if (isMpo && !types.Contains(VerifitSpectrumType.TargetMpo))
                    {
                        types.Add(VerifitSpectrumType.TargetMpo);
                    }
                    else if (!types.Contains(VerifitSpectrumType.Target))
                    {
                        types.Add(VerifitSpectrumType.Target);
                    }

                    var measurements = new List<VerifitSpectrum>(validOutputs.Select(output => new VerifitSpectrum
                    {
                        SpectrumType = isMpo ? VerifitSpectrumType.TargetMpo : VerifitSpectrumType.Target,
                        Spectrum = output.Target
                    }));
                    measurementResponses.Add(new MeasurementResponse()
                    {
                        LevelKey = data.level.ToLevelName(),
                        Side = data.contextSide,
                        SpectrumTypes = types.ToArray()
                    });

                    // The slot is taken from the first matching output even when several outputs
                    // match.
                    results.Add(new VerifitMeasurementResult()
                    {
                        InputLevelKey = data.level.ToLevelName(),
                        Side = data.contextSide,
                        Slot = validOutputs[0].Slot,
                        Measurements = measurements.ToArray()
                    });
                }
            }

            return new MeasurementData
            {
                MeasurementResponses = measurementResponses.ToArray(),
                MeasurementResults = results.ToArray()
            };
        }

        /// <summary>
        /// Strips InitialMeasurement and VerificationMeasurement curves from restored MPO-level
        /// results on the given sides; a null input gives an empty list. The list is new, but its
        /// items are the caller's objects, so the filtered Measurements arrays are seen through the
        /// context as well.
        /// </summary>
        private static List<VerifitMeasurementResult> RemoveMpoLivePreview(
            IEnumerable<VerifitMeasurementResult> restoredResults, StrictSide[] sides)
        {
            restoredResults ??= new List<VerifitMeasurementResult>();
            var restored = restoredResults.ToList();
            // Materialized with ToArray so that restored can be edited inside the loop below.
            VerifitMeasurementResult[] mpoOutputs = restored
                .Where(c => ClfsConfiguration.IsMpoMeasurement(c.InputLevelKey) && sides.Contains(c.Side)).ToArray();
            var types = new[] { VerifitSpectrumType.InitialMeasurement, VerifitSpectrumType.VerificationMeasurement };

            foreach (VerifitMeasurementResult mpoOutput in mpoOutputs)
            {
                // A result whose curves are all of these two types, or that has a null or empty
                // array (All is true on an empty sequence), is removed outright; otherwise only
                // those curves go. Example: MpoRaw plus InitialMeasurement keeps just MpoRaw.
                if (mpoOutput.Measurements == null || mpoOutput.Measurements.All(c => types.Contains(c.SpectrumType)))
                {
                    restored.Remove(mpoOutput);
                }
                else if (mpoOutput.Measurements != null)
                {
                    mpoOutput.Measurements = mpoOutput.Measurements.Where(c => !types.Contains(c.SpectrumType))
                        .ToArray();
                }
            }

            return restored;
        }

        /// <summary>
        /// Add measurements according to output
        /// </summary>
        /// <param name="measurementResponses">List of <see cref="MeasurementResponse"/>s</param>
        /// <param name="results">List of <see cref="VerifitMeasurementResult"/> results</param>
        /// <param name="context">The context in which to add the measuments</param>
        /// <param name="output"><see cref="MeasurementOutput"/> to add</param>
        /// <param name="curvesToUpdate">List of <see cref="VerifitSpectrumType"/> </param>
        private void AddMeasurementsToMeasurementData(List<MeasurementResponse> measurementResponses,
            List<VerifitMeasurementResult> results, MeasurementContext context, MeasurementOutput output,
            List<VerifitSpectrumType> curvesToUpdate)
        {
            StrictSide side = output.Side;
            string inputLevel = output.InputLevel.ToLevelName();
            var measurements = new List<VerifitSpectrum>();
            // The input level decides the curve set: MPO levels get only the raw MPO curve and an
            // MPO target, while other levels get verification or initial curves plus the target.
            if (ClfsConfiguration.IsMpoMeasurement(inputLevel))
            {
                AddMpoMeasurement(output, measurements, curvesToUpdate);
            }
            else if (context.IsVerificationMeasurement)
            {
                AddVerificationMeasurements(output, measurements, curvesToUpdate);
                AddTargetMeasurements(output, measurements, curvesToUpdate);
            }
            else
            {
                AddInitialMeasurements(output, measurements, curvesToUpdate);
                AddTargetMeasurements(output, measurements, curvesToUpdate);
            }

            // Merging keeps one result per level and side: an existing result is updated in place,
            // otherwise this new one is appended.
            MergeResults(results, new VerifitMeasurementResult
            {
                Side = side,
                Slot = output.Slot,
                InputLevelKey = inputLevel,
                Measurements = measurements.ToArray()
            });

            measurementResponses.Add(new MeasurementResponse
            {
                Side = side,
                LevelKey = inputLevel,
                SpectrumTypes = curvesToUpdate.ToArray()
            });
        }

        /// <summary>
        /// Adds the spectrum with its type and records the same type for the response, keeping the
        /// two lists in step.
        /// </summary>
        private void AddMeasurementAndSpectrumType(IList<VerifitSpectrum> measurements,
            IList<VerifitSpectrumType> spectrumTypes, Spectrum spectrum, VerifitSpectrumType spectrumType)
        {
            measurements.Add(new VerifitSpectrum
            {
                Spectrum = spectrum,
                SpectrumType = spectrumType
            });
            spectrumTypes.Add(spectrumType);
        }

        private static void AddInitialMeasurements(MeasurementOutput output,
            List<VerifitSpectrum> measurements, List<VerifitSpectrumType> curvesToUpdate)
        {
            // All three curves are added even when Percentile30 or Percentile99 is null, and only
            // the LTASS curve carries the aided and unaided SII values.
            measurements.AddRange(new[]
            {
                new VerifitSpectrum
                {
                    Spectrum = output.Ltass,
                    AidedSii = output.AidedSii,
                    UnaidedSii = output.UnaidedSii,
                    SpectrumType = VerifitSpectrumType.InitialMeasurement
                },
                new VerifitSpectrum
                    { Spectrum = output.Percentile30, SpectrumType = VerifitSpectrumType.Percentile30 },
                new VerifitSpectrum
                    { Spectrum = output.Percentile99, SpectrumType = VerifitSpectrumType.Percentile99 }
            });

            // Types are read back from measurements, which holds only these three curves at this
            // point because AddTargetMeasurements is called afterwards; calling it first would
            // list Target twice.
            curvesToUpdate.AddRange(measurements.Select(mesurement => mesurement.SpectrumType));
        }

        private void AddVerificationMeasurements(MeasurementOutput output,
            List<VerifitSpectrum> measurements, List<VerifitSpectrumType> curvesToUpdate)
        {
            measurements.AddRange(new[]
            {
                new VerifitSpectrum
                {
                    Spectrum = output.Ltass,
                    AidedSii = output.AidedSii,
                    UnaidedSii = output.UnaidedSii,
                    SpectrumType = VerifitSpectrumType.VerificationMeasurement
                },
                new VerifitSpectrum
                {
                    Spectrum = output.Percentile30,
                    SpectrumType = VerifitSpectrumType.VerificationPercentile30
                },
                new VerifitSpectrum
                {
                    Spectrum = output.Percentile99, SpectrumType = VerifitSpectrumType.VerificationPercentile99
                }
            });

            // As with the initial curves, the types are read from the fresh measurements list,
            // logged, and then recorded for the response.
            VerifitSpectrumType[] updatedCurves =
                measurements.Select(mesurement => mesurement.SpectrumType).ToArray();
            this.Log()
                .Info(FormattableString.Invariant(
                    $"Verification measurements has been added: {string.Join(",", updatedCurves)}"));
            curvesToUpdate.AddRange(updatedCurves);
        }

        private void AddTargetMeasurements(MeasurementOutput output,
            List<VerifitSpectrum> measurements, List<VerifitSpectrumType> curvesToUpdate)
        {
            // A target is added only when it has at least one frequency and one value; a null
            // Target, null arrays or empty arrays all compare as not greater than zero and skip
            // it.
            if (output.Target?.Frequencies?.Length > 0 && output.Target?.Values?.Length > 0)
            {
                measurements.Add(new VerifitSpectrum
                {
                    Spectrum = output.Target,
                    SpectrumType = VerifitSpectrumType.Target
                });
                curvesToUpdate.Add(VerifitSpectrumType.Target);
            }
        }

        private static void AddMpoMeasurement(MeasurementOutput output,
            List<VerifitSpectrum> measurements, List<VerifitSpectrumType> curvesToUpdate)
        {
            // The LTASS spectrum of an MPO measurement is stored as MpoRaw, without SII values or
            // percentiles.
            measurements.Add(new VerifitSpectrum
            {
                Spectrum = output.Ltass,
                SpectrumType = VerifitSpectrumType.MpoRaw
            });

            if (output.Target?.Frequencies?.Length > 0 && output.Target?.Values?.Length > 0)
            {
                measurements.Add(new VerifitSpectrum
                {
                    Spectrum = output.Target,
                    SpectrumType = VerifitSpectrumType.TargetMpo
                });
            }

            // Records MpoRaw and, when a target was added, TargetMpo.
            curvesToUpdate.AddRange(measurements.Select(mesurement => mesurement.SpectrumType));
        }

        private void SwapVerificationSpectrumTypesToInitial(VerifitSpectrum[] measurements,
            VerifitSpectrumType spectrumType, VerifitSpectrumType verificationSpectrumType,
            List<VerifitSpectrumType> curvesToUpdate, string debugMsg)
        {
            // Retypes only the first curve of the verification type, logs debugMsg and records the
            // new type; when there is no such curve nothing changes.
            VerifitSpectrum item = measurements.FirstOrDefault(s => s.SpectrumType == verificationSpectrumType);
            if (item != null)
            {
                this.Log().Debug(debugMsg);
                item.SpectrumType = spectrumType;
                curvesToUpdate.Add(spectrumType);
            }
        }

        private static void RemoveOldMpoData(MeasurementOutput[] outputs, List<VerifitMeasurementResult> results)
        {
            // Drops the raw MPO curve from each result that an incoming output will update,
            // matched by level name and side.
            IEnumerable<VerifitMeasurementResult> foundResults = FindResultsForOutputs(outputs, results);
            foreach (VerifitMeasurementResult result in foundResults)
            {
                result.RemoveMeasurement(VerifitSpectrumType.MpoRaw);
            }
        }

        private static void RemoveOldTargetData(MeasurementOutput[] outputs, List<VerifitMeasurementResult> results)
        {
            IEnumerable<VerifitMeasurementResult> foundResults = FindResultsForOutputs(outputs, results);
            foreach (VerifitMeasurementResult result in foundResults)
            {
                MakeTargetDefault(result);
            }
        }

        private static IEnumerable<VerifitMeasurementResult> FindResultsForOutputs(MeasurementOutput[] outputs,
            List<VerifitMeasurementResult> results)
        {
            // Lazily yields every result whose level name and side match some output; a result
            // matched by two outputs is yielded twice. Callers change the yielded results, not the
            // list, so the enumeration is not disturbed.
            foreach (VerifitMeasurementResult result in results)
            foreach (MeasurementOutput output in outputs)
                if (result.InputLevelKey == output.InputLevel.ToLevelName() && result.Side == output.Side)
                {
                    yield return result;
                }
        }

        private static void MakeTargetDefault(VerifitMeasurementResult measurementResult)
        {
            // An existing Target is retyped as TargetDefault after any earlier TargetDefault is
            // dropped, so the previous target remains as the default curve; without a Target
            // nothing changes.
            VerifitSpectrum targetMeasurement = measurementResult[VerifitSpectrumType.Target];
            if (targetMeasurement != null)
            {
                measurementResult.RemoveMeasurement(VerifitSpectrumType.TargetDefault);
                targetMeasurement.SpectrumType = VerifitSpectrumType.TargetDefault;
            }
        }

        private static void MergeResults(ICollection<VerifitMeasurementResult> results,
            VerifitMeasurementResult input)
        {
            // SingleOrDefault throws if two results share the level and side, so the list must
            // hold at most one per pair, which this method keeps by merging instead of appending.
            VerifitMeasurementResult result = results.SingleOrDefault(
                r => r.InputLevelKey == input.InputLevelKey && r.Side == input.Side);
            if (result != null)
            {
                foreach (VerifitSpectrum measurement in input.Measurements)
                {
                    result.AddUpdateMeasurement(measurement);
                }
            }
            else
            {
                results.Add(input);
            }
        }

        private static void AddAudiogramCurve(Sideable<VerifitSpectrum[]> results,
            StrictSide side,
            VerifitSpectrumType spectrumType,
            Spectrum curveData)
        {
            VerifitSpectrum testSpectrum = results.Value(side)
                ?.FirstOrDefault(spectrum => spectrum.SpectrumType == spectrumType);
            // Three cases: an existing curve of this type gets the new data, a side that already
            // has an array gets the curve appended, and a side without one gets a one-element
            // array.
            if (testSpectrum != null)
            {
                testSpectrum.Spectrum = curveData;
            }
            else if (results.HasSide(side))
            {
                var newSpectrum = new VerifitSpectrum
                {
                    Spectrum = curveData,
                    SpectrumType = spectrumType
                };
                // The array is rebuilt because arrays cannot grow; Assign stores the new array on
                // the side.
                List<VerifitSpectrum> list = results.Value(side).ToList();
                list.Add(newSpectrum);
                results.Assign(side, list.ToArray());
            }
            else
            {
                results.Assign(side, new[]
                {
                    new VerifitSpectrum
                    {
                        Spectrum = curveData,
                        SpectrumType = spectrumType
                    }
                });
            }
        }

        private static void RemoveInitialMeasurements(List<VerifitMeasurementResult> results, string inputLevel, StrictSide strictSide)
        {
            // Strips InitialMeasurement, Percentile30 and Percentile99 from every result with this
            // level and side, keeping verification, target and other curves.
            foreach (VerifitMeasurementResult item in results.Where(c => c.InputLevelKey == inputLevel && c.Side == strictSide))
            {
                item.Measurements = item.Measurements.Where(c => (c.SpectrumType != VerifitSpectrumType.InitialMeasurement
                    && c.SpectrumType != VerifitSpectrumType.Percentile30
                    && c.SpectrumType != VerifitSpectrumType.Percentile99)).ToArray();
            }

            // Find returns only the first result with no curves left, which need not be one
            // filtered above, so at most one empty result is removed; when none is found,
            // Remove(null) just returns false.
            results.Remove(results.Find(c => c.Measurements.Length == 0));
        }
    }
}
