using System;
// using Galmeria.Phoenix.BusinessLogic.SessionFeatures.InstrumentSelection;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
    /// <summary>
    /// One shared instance serves all callers; the only state it holds is the injected trimmer
    /// engine.
    /// </summary>
    [Export(typeof(IHearingInstrumentTrimmerHelper), IsSingleton = true)]
    public class HearingInstrumentTrimmerHelper : IHearingInstrumentTrimmerHelper
    {
        private readonly ITrimmerEngine trimmerEngine;
        /// <summary>
        /// Placeholder inside a trimmer path that marks a per-program trimmer. Locator lookup
        /// replaces it with a concrete slot, or removes it when no program is given.
        /// </summary>
        private const string ProgramPart = "ProgramSlot={0}";

        [ImportingConstructor]
        public HearingInstrumentTrimmerHelper(ITrimmerEngine trimmerEngine)
        {
            this.trimmerEngine = trimmerEngine ?? throw new ArgumentNullException(nameof(trimmerEngine));
        }

        /// <summary>
        /// Returns the trimmer based on the explicit trimmer path, session data, side and program. Returns null if no trimmer found.
        /// </summary>
        /// <param name="sessionData">Sessiondata object of HI</param>
        /// <param name="explicitTrimmerPath">Trimmer path</param>
        /// <param name="side">valid value or null if represented on instrument level</param>
        /// <param name="programId">valid value or null if represented on instrument level</param>
        /// <returns>The Trimmer object of specified path or null in case of not found.</returns>
        public Trimmer? GetTrimmer(SessionData sessionData, string explicitTrimmerPath, StrictSide? side = null, ProgramId? programId = null)
        {
            // Locators are resolved before querying, so a null session yields an empty locator
            // array and therefore a null trimmer rather than an exception.
            TrimmerLocator[] locators = GetElementLocators(sessionData, explicitTrimmerPath, programId, side);

            TrimmerParameter trimmerParameter = new TrimmerParameter(sessionData);
            Trimmer[] result = trimmerEngine.GetTrimmers(trimmerParameter, locators);

            return result.FirstOrDefault();
        }

        /// <summary>
        /// Returns the trimmer value based on the explicit trimmer path, session data, side and program. Returns null if no trimmer found.
        /// </summary>
        /// <param name="sessionData">Sessiondata object of HI</param>
        /// <param name="explicitTrimmerPath">Trimmer path</param>
        /// <param name="side">valid value or null if represented on instrument level</param>
        /// <param name="programId">valid value or null if represented on instrument level</param>
        /// <returns>The Trimmer value of specified path or null in case of not found.</returns>
        public string? GetTrimmerValue(SessionData sessionData, string explicitTrimmerPath, StrictSide? side = null, ProgramId? programId = null)
        {
            Trimmer? trimmer = GetTrimmer(sessionData, explicitTrimmerPath, side, programId);

            return trimmer?.Value;
        }

        /// <summary>
        /// Returns the matrix trimmer value based on the explicit trimmer path, session data, side and program. Returns null if no trimmer found.
        /// </summary>
        /// <param name="sessionData">Sessiondata object of HI</param>
        /// <param name="explicitTrimmerPath">Trimmer path</param>
        /// <param name="side">valid value or null if represented on instrument level</param>
        /// <param name="programId">valid value or null if represented on instrument level</param>
        /// <returns>The matrix trimmer value of the specified path or null in case of not found.</returns>
        public double[][]? GetMatrixTrimmerValue(SessionData sessionData, string explicitTrimmerPath, ProgramId? programId = null, StrictSide? side = null)
        {
            TrimmerLocator[] locators = GetElementLocators(sessionData, explicitTrimmerPath, programId, side);
            MatrixTrimmer? trimmer = GetMatrixTrimmer(sessionData, locators);

            return trimmer?.Value;
        }

        /// <summary>
        /// Sets the trimmer to value, based on the explicit trimmer path, session data, side and program. Will do nothing if no trimmer found.
        /// </summary>
        /// <param name="sessionData">Sessiondata object of HI</param>
        /// <param name="value">New value</param>
        /// <param name="explicitTrimmerPath">Trimmer path</param>
        /// <param name="side">valid value or null if represented on instrument level</param>
        /// <param name="programId">valid value or null if represented on instrument level</param>
        public void SetValueByTrimmer(SessionData sessionData, string value, string explicitTrimmerPath, StrictSide? side = null, ProgramId? programId = null)
        {
            Trimmer? trimmer = GetTrimmer(sessionData, explicitTrimmerPath, side, programId);
            // A value is written only if the target trimmer lists it as possible and not disabled.
            // A trimmer with no possible-values list therefore never accepts a write.
            if (trimmer is null || !ValueAllowed(trimmer, value))
            {
                return;
            }

            TrimmerAction action = new TrimmerAction()
            {
                Locator = trimmer.Locator,
                Value = value
            };

            TrimmerParameter parameter = new TrimmerParameter(sessionData);
            trimmerEngine.Execute(parameter, new[] { action });
        }

        /// <summary>
        /// Sets the matrix trimmer to value, based on the explicit trimmer path, session data, side and program. Will do nothing if no trimmer found.
        /// </summary>
        /// <param name="sessionData">Sessiondata object of HI</param>
        /// <param name="delta">New value</param>
        /// <param name="explicitTrimmerPath">Trimmer path</param>
        /// <param name="side">valid value or null if represented on instrument level</param>
        /// <param name="programId">valid value or null if represented on instrument level</param>
        public void SetValueByMatrixTrimmer(SessionData sessionData, double[][] delta, string explicitTrimmerPath, StrictSide? side = null, ProgramId? programId = null)
        {
            TrimmerLocator[] locators = GetElementLocators(sessionData, explicitTrimmerPath, programId, side);
            MatrixTrimmer? trimmer = GetMatrixTrimmer(sessionData, locators);
            if (trimmer is null)
            {
                return;
            }

            // The delta is passed as given. Frequencies, levels and crossover frequencies all come
            // from the target trimmer.
            MatrixTrimmerAction action = new MatrixTrimmerAction()
            {
                Locator = trimmer.Locator,
                Frequencies = trimmer.Frequencies,
                Levels = trimmer.Levels,
                CrossoverFrequencies = trimmer.CrossoverFrequencies,
                Delta = delta
            };

            TrimmerParameter parameter = new TrimmerParameter(sessionData);
            trimmerEngine.Execute(parameter, new[] { action });
        }

        /// <summary>
        /// A scalar value takes precedence. The matrix lookup runs only when no scalar trimmer
        /// value exists, and nothing is written if neither exists in the source.
        /// </summary>
        public void MoveTrimmerValueIfSourceTrimmerExists(SessionData sourceSessionData, StrictSide? sourceSide, ProgramId? sourceProgramId, SessionData targetSessionData, StrictSide? targetSide, ProgramId? targetProgramId, string trimmerPaths)
        {
            string? value = GetTrimmerValue(sourceSessionData, trimmerPaths, sourceSide, sourceProgramId);
            if (value is not null)
            {
                SetValueByTrimmer(targetSessionData, value, trimmerPaths, targetSide, targetProgramId);
                return;
            }

            double[][]? matrixValue = GetMatrixTrimmerValue(sourceSessionData, trimmerPaths, sourceProgramId, sourceSide);
            if (matrixValue is not null)
            {
                SetValueByMatrixTrimmer(targetSessionData, matrixValue, trimmerPaths, targetSide, targetProgramId);
            }
        }

        public TrimmerTransferPossibility GetTrimmerTransferPossibility(SessionData sourceSessionData, IReadOnlyCollection<string> trimmerPaths)
        {
            if (sourceSessionData is null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            // Transfer is possible if any path has a non-empty scalar or a matrix value on any
            // side. Per-program paths count only values found in user programs 1 to 4.
            if (trimmerPaths.Any(path => sourceSessionData.InstrumentSelection
                .StrictSides()
                .Any(side =>
                {
                    if (!path.Contains(ProgramPart))
                    {
                        // The lookup is made without a side or program. For a path without the
                        // program placeholder this gives the same answer for every side.
                        return !string.IsNullOrEmpty(GetTrimmerValue(sourceSessionData, path)) || GetMatrixTrimmerValue(sourceSessionData, path) is not null;
                    }

                    return sourceSessionData.InstrumentSelection.Value(side).Programs.ProgramSetups
                        .Select(programSetup => programSetup.ProgramId)
                        .Any(programId => IsUserProgram(programId)
                        && (!string.IsNullOrEmpty(GetTrimmerValue(sourceSessionData, path, side, programId))
                        || GetMatrixTrimmerValue(sourceSessionData, path, programId, side) is not null));
                })))
            {
                return TrimmerTransferPossibility.TransferPossible;
            }

            // This is also the result for an empty path collection or an instrument selection with
            // no sides.
            return TrimmerTransferPossibility.NotFoundInSource;
        }

        public IReadOnlyCollection<string> GetFullTrimmerPaths(SessionData sessionData, string explicitTrimmerPath)
        {
            var locators = GetElementLocators(sessionData, explicitTrimmerPath);
            return locators.Select(x => x.ToString()).ToList();
        }

        public IReadOnlyCollection<string> GetTransferredTrimmerPaths(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap, string sourceTrimmerPath, string targetTrimmerPath)
        {
            if (sourceSessionData is null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData is null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            List<string> result = new List<string>();
            foreach (var side in sourceSessionData.InstrumentSelection.StrictSides())
            {
                // If either path carries the program placeholder, every entry of the program map
                // is checked. Each target program is compared with its mapped source program.
                if (sourceTrimmerPath.Contains(ProgramPart) || targetTrimmerPath.Contains(ProgramPart))
                {
                    foreach (var program in programTransferMap.TargetToSourceProgramMap)
                    {
                        if (CheckIfSourceTrimmerExistsAndHasTheSameValueAsInTarget(sourceSessionData, targetSessionData, sourceTrimmerPath, targetTrimmerPath, side, program.Value.SourceProgramId, program.Key))
                        {
                            // First() throws if the target path resolves to no locator. It is
                            // reached only after the comparison found a matching target value,
                            // which implies a locator exists.
                            result.Add(GetElementLocators(targetSessionData, targetTrimmerPath, programId: program.Key, side: side).First().ToString());
                        }
                    }
                }
                else
                {
                    if (CheckIfSourceTrimmerExistsAndHasTheSameValueAsInTarget(sourceSessionData, targetSessionData, sourceTrimmerPath, targetTrimmerPath, side))
                    {
                        result.Add(GetElementLocators(targetSessionData, targetTrimmerPath, side: side).First().ToString());
                    }
                }
            }

            return result;
        }

        public IReadOnlyCollection<string> GetTransferredTrimmerPaths(SessionData sourceSessionData, SessionData targetSessionData, ProgramTransferMap programTransferMap, IReadOnlyCollection<string> trimmerPaths)
        {
            if (sourceSessionData is null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData is null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            List<string> result = new List<string>();
            // The result holds at most one full target path per side, path and mapped program, in
            // side-then-path order.
            foreach (var side in sourceSessionData.InstrumentSelection.StrictSides())
            {
                foreach (var path in trimmerPaths)
                {
                    if (path.Contains(ProgramPart))
                    {
                        foreach (var program in programTransferMap.TargetToSourceProgramMap)
                        {
                            if (CheckIfSourceTrimmerExistsAndHasTheSameValueAsInTarget(sourceSessionData, targetSessionData, path, side, program.Value.SourceProgramId, program.Key))
                            {
                                result.Add(GetElementLocators(targetSessionData, path, programId: program.Key, side: side).First().ToString());
                            }
                        }
                    }
                    else
                    {
                        if (CheckIfSourceTrimmerExistsAndHasTheSameValueAsInTarget(sourceSessionData, targetSessionData, path, side))
                        {
                            result.Add(GetElementLocators(targetSessionData, path, side: side).First().ToString());
                        }
                    }
                }
            }

            return result;
        }

        private bool CheckIfSourceTrimmerExistsAndHasTheSameValueAsInTarget(SessionData sourceSessionData, SessionData targetSessionData, string trimmerPath, StrictSide? side = null, ProgramId? sourceProgramId = null, ProgramId? targetProgramId = null)
        {
            return CheckIfSourceTrimmerExistsAndHasTheSameValueAsInTarget(sourceSessionData, targetSessionData, trimmerPath, trimmerPath, side, sourceProgramId, targetProgramId);
        }

        private bool CheckIfSourceTrimmerExistsAndHasTheSameValueAsInTarget(SessionData sourceSessionData, SessionData targetSessionData, string sourceTrimmerPath, string targetTrimmerPath, StrictSide? side = null, ProgramId? sourceProgramId = null, ProgramId? targetProgramId = null)
        {
            if (sourceSessionData == null)
            {
                throw new ArgumentNullException(nameof(sourceSessionData));
            }

            if (targetSessionData == null)
            {
                throw new ArgumentNullException(nameof(targetSessionData));
            }

            var sourceLocators = GetElementLocators(sourceSessionData, sourceTrimmerPath, sourceProgramId, side);

            TrimmerParameter parameter = new TrimmerParameter(sourceSessionData);
            string? sourceValue = trimmerEngine.GetTrimmers(parameter, sourceLocators).FirstOrDefault()?.Value;
            // An empty scalar string is treated as missing, so the matrix value is compared
            // instead.
            if (string.IsNullOrEmpty(sourceValue))
            {
                var sourceMatrixValue = GetMatrixTrimmer(sourceSessionData, sourceLocators)?.Value;
                if (sourceMatrixValue is null)
                {
                    return false;
                }

                var targetMatrixValue = GetMatrixTrimmerValue(targetSessionData, targetTrimmerPath, targetProgramId, side);
                // Both matrix values must exist. A missing target matrix counts as not
                // transferred.
                return targetMatrixValue != null && MatrixIsEqual(sourceMatrixValue, targetMatrixValue);
            }

            var targetValue = GetTrimmerValue(targetSessionData, targetTrimmerPath, side, targetProgramId);
            // Scalars are compared as exact, case-sensitive strings.
            return targetValue is not null && sourceValue == targetValue;
        }

        private bool MatrixIsEqual(double[][] first, double[][] second)
        {
            // Only the row count is checked here. Rows of different lengths fail in SequenceEqual,
            // and row i of first is compared with row i of second.
            if (first.Length != second.Length)
            {
                return false;
            }

            // Values are compared with a precision argument of 3. The per-element equality rule
            // comes from DoubleComparer.
            var comparer = new DoubleComparer(3);

            return !first.Where((t, i) => !second[i].SequenceEqual(t, comparer)).Any();
        }

        private bool ValueAllowed(Trimmer trimmer, string value)
        {
            bool possiblyAllowed = trimmer.PossibleValues?.Contains(value) ?? false;
            bool disabled = trimmer.DisabledValues?.Contains(value) ?? false;

            return possiblyAllowed && !disabled;
        }

        private bool IsUserProgram(ProgramId programId)
        {
            // Only these four slots count as user programs; any other program id is skipped in the
            // transfer-possibility check.
            return programId == ProgramId.Program1 || programId == ProgramId.Program2 || programId == ProgramId.Program3 || programId == ProgramId.Program4;
        }

        private TrimmerLocator[] GetElementLocators(SessionData sessionData, string explicitTrimmerPath, ProgramId? programId = null, StrictSide? side = null)
        {
            if (sessionData is null)
            {
                return Array.Empty<TrimmerLocator>();
            }

            if (explicitTrimmerPath.Contains(ProgramPart))
            {
                if (programId.HasValue)
                {
                    // The slot number is one-based: with a ProgramId that casts to 0 the
                    // placeholder becomes "ProgramSlot=Program1". The invariant culture keeps the
                    // formatted number independent of locale.
                    string programPart = string.Format(System.Globalization.CultureInfo.InvariantCulture, ProgramPart, $"Program{(int)programId.Value + 1}");
                    explicitTrimmerPath = explicitTrimmerPath.Replace(ProgramPart, programPart);
                }
                else
                {
                    // Without a program the placeholder is removed, so the engine is queried with
                    // the path minus that segment.
                    explicitTrimmerPath = explicitTrimmerPath.Replace(ProgramPart, string.Empty);
                }
            }

            TrimmerParameter parameter = new TrimmerParameter(sessionData);
            TrimmerLocator[] locators = trimmerEngine.QueryTrimmerLocator(parameter, new[] { explicitTrimmerPath });

            // Scope is read from the first locator only and assumed to apply to all of them.
            SystemPart? scope = locators.FirstOrDefault()?.Scope;
            // Body-part-scoped trimmers are not filtered by side. Side filtering also requires at
            // least one locator, since an empty result has no scope.
            if (side.HasValue && scope.HasValue && scope != SystemPart.BodyPart)
            {
                locators = locators.Where(locator => locator.Side == side).ToArray();
            }

            return locators;
        }

        private MatrixTrimmer? GetMatrixTrimmer(SessionData sessionData, TrimmerLocator[] locators)
        {
            TrimmerParameter parameter = new TrimmerParameter(sessionData);
            MatrixTrimmer[] result = trimmerEngine.GetMatrixTrimmers(parameter, locators);
            return result.FirstOrDefault();
        }
    }
}
