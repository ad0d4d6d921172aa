namespace Galmeria.Phoenix.BusinessLogic.ResponseManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ApplicationService.LoggingService;
    using BusinessLogic.ResponseEngine;
    using BusinessLogic.SessionStorage;
    using BusinessLogic.TrimmerEngine;
    using ResponseManager;
    using Phoenix;
    using Phoenix.Composition;



    /// <summary>
    /// Implements <see cref="IAggregatedResponseValues"/>.
    /// </summary>
    [Export("Implementation", typeof(IAggregatedResponseValues), IsSingleton = true)]
    public class AggregatedResponseValuesImplementation : IAggregatedResponseValues, ILoggable
    {
        /// <summary>
        /// The responseEngine.
        /// </summary>
        private readonly Lazy<IResponseEngine> responseEngine;

        /// <summary>
        /// The trimmerEngine.
        /// </summary>
        private readonly Lazy<ITrimmerEngine> trimmerEngine;

        /// <summary>
        /// The sessionStorage.
        /// </summary>
        private readonly Lazy<ISessionStorage> sessionStorage;

        /// <summary>
        /// The supported ProgramIds.
        /// </summary>
        private readonly HashSet<ProgramId> userPrograms = new HashSet<ProgramId>
                                                               {
                                                                   ProgramId.P1,
                                                                   ProgramId.P2,
                                                                   ProgramId.P3,
                                                                   ProgramId.P4
                                                               };

        /// <summary>
        /// The signal OSPL90signal.
        /// </summary>
        private readonly SignalDefinition[] ospl90SignalDefinition = { new SignalDefinition { FreeFieldAngle = FreeFieldAngle.Zero, StimuliType = StimuliType.Steady, Stimulus = 90 } };

        /// <summary>
        /// Initializes a new instance of the <see cref="AggregatedResponseValuesImplementation"/> class.
        /// </summary>
        /// <param name="responseEngine">
        /// The response engine.
        /// </param>
        /// <param name="sessionStorage">
        /// The session storage.
        /// </param>
        /// <param name="trimmerEngine">
        /// The trimmer engine.
        /// </param>
        /// <param name="logging">
        /// The logging.
        /// </param>
        [ImportingConstructor]
        internal AggregatedResponseValuesImplementation(Lazy<ISessionStorage> sessionStorage, Lazy<IResponseEngine> responseEngine, Lazy<ITrimmerEngine> trimmerEngine, [Instance(IsOptional = true)] ILogging<AggregatedResponseValuesImplementation> logging = null)
        {
            this.responseEngine = responseEngine;
            this.trimmerEngine = trimmerEngine;
            this.sessionStorage = sessionStorage;

            Logging = logging;
        }

        /// <inheritdoc />
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Gets fitted OSPL90 values for the given session on the given side(s).
        /// </summary>
        /// <param name="fittingSessionId">The fitting session identifier.</param>
        /// <param name="sides">The sides.</param>
        /// <returns>Sideable OSPL90 values.</returns>
        public Sideable<FittedOSPL90> GetFittedOSPL90(string fittingSessionId, StrictSide[] sides)
        {
            // The session is fetched for read only, yet the loop below still executes trimmer
            // actions against it through TrimmerParameter.
            var sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);

            // A missing session is the only failure reported to the caller; every later failure is
            // logged and swallowed.
            if (sessionData == null)
                throw new ArgumentException("Fitting session not found " + fittingSessionId, "fittingSessionId");

            var result = new Sideable<FittedOSPL90>();

            // Any exception on one side stops the loop, so sides already assigned keep their
            // values and the rest stay unassigned in the returned Sideable.
            try
            {
                // An empty sides array returns an empty Sideable without touching the trimmer or
                // response engines.
                foreach (var side in sides)
                {
                    // Throws ArgumentException when the side has no instrument; the catch below
                    // turns that into a log entry.
                    var val = GetFittedOSPL90(sessionData, side);
                    result.Assign(side, val);
                }
            }
            catch (Exception e)
            {
                this.Log().Error("Error in GetFittedOSPL90", e);
            }

            return result;
        }

        /// <summary>
        /// Get TrimmerLocator for Gain.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="program">The ProgramID.</param>
        /// <returns>Returns a trimmer locator for gain.</returns>
        private TrimmerLocator GetGainLocator(StrictSide side, ProgramId program)
        {
            // Every program slot on a side is addressed through the same transducer "Gain" matrix
            // trimmer, so only the slot differs between programs.
            return new TrimmerLocator(SystemPart.Transducer, side, program.ToProgramSlot(), "Gain", "Gain");
        }

        /// <summary>
        /// Gets fitted OSPL90 values for the given session on the given side(s).
        /// </summary>
        /// <param name="sessionData">The fitting session data.</param>
        /// <param name="side">The side.</param>
        /// <returns>Sideable OSPL90 values.</returns>
        private FittedOSPL90 GetFittedOSPL90(SessionData sessionData, StrictSide side)
        {
            // A side without an instrument is treated as a caller error rather than an invalid
            // result.
            if (!sessionData.InstrumentSelection.HasSide(side))
            {
                throw new ArgumentException($"No instrument available on side: {side}", "side");
            }

            // Start Value with double.MinValue. Math.Max will find the max between all programs. This works regardless
            // at least one program is active with HI Gain + Signal Output unequal INF or the HI does not conain any
            // active programs at all (-> result will be double.MinValue)
            var result = new FittedOSPL90() { Value = double.MinValue, IsValid = false };

            // Only the programs in userPrograms whose microphone input is not "Off" contribute.
            // The query is deferred, so IsMicrophoneOn runs while the foreach below iterates,
            // after the gain change of earlier programs.
            var programSetups = sessionData.InstrumentSelection.Value(side).Programs.ProgramSetups.Where(programSetup => userPrograms.Contains(programSetup.ProgramId) && IsMicrophoneOn(programSetup.ProgramId, side, sessionData));

            // The P1 gain matrix supplies the grid (levels, frequencies, crossovers) and the shape
            // for every program; Single throws if the trimmer engine returns anything other than
            // one matrix.
            var gainData = this.trimmerEngine.Value.GetMatrixTrimmers(new TrimmerParameter(sessionData), GetGainLocator(side, ProgramId.P1)).Single();

            // Builds a rows-by-columns matrix filled with 999.0, shaped like the P1 gain values,
            // e.g. 3 level rows of 16 values each. Repeat reuses one inner array for every row, so
            // all rows share the same array instance.
            var bkupGain = Enumerable.Repeat(Enumerable.Repeat(999.0, gainData.Value.First().Length).ToArray(), gainData.Value.Length).ToArray();

            // iterate for all programs for a side
            foreach (var programSetup in programSetups)
            {
                // Each program gets its own locator so the 999 delta lands on that program's slot.
                var gainLocator = GetGainLocator(side, programSetup.ProgramId);

                // get LL per program
                this.trimmerEngine.Value.Execute(
                    new TrimmerParameter(sessionData),
                    new MatrixTrimmerAction
                        {
                            CrossoverFrequencies = gainData.CrossoverFrequencies,
                            Levels = gainData.Levels,
                            Delta = bkupGain,
                            Frequencies = gainData.Frequencies,
                            Locator = gainLocator
                        });

                // Asks for one plain 90 dB steady-stimulus output curve at 0 degrees on the 0 to
                // 10 kHz grid, in SPL, for this program slot. SingleOrDefault throws if more than
                // one curve comes back.
                var aCurve =
                    this.responseEngine.Value.GetOutputResponse(
                        sessionData,
                        ospl90SignalDefinition,
                        CurveType.Plain,
                        SimulationEnvironmentType.LongTimeAveragedHoldingChamberOutput,
                        BroadbandGrid.ZeroTenKilo,
                        side,
                        programSetup.ProgramId.ToProgramSlot(),
                        AcousticalUnit.SoundPressureLevel,
                        true).SingleOrDefault();

                // A program without a curve is skipped; result stays invalid only if no program
                // produced a curve.
                if (aCurve != null)
                {
                    // Keeps the highest single point over all programs, e.g. program maxima 112.4
                    // and 118.0 give 118.0.
                    result.Value = Math.Max(result.Value, aCurve.Values.Values.Max());
                    result.IsValid = true;
                }
                else
                {
                    this.Log().Warn("GetFittedOSPL90 failed. GetOutputResponse did not return 1 output curve as expected");
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether [is microphone on] [the specified program identifier].
        /// </summary>
        /// <param name="programId">The program identifier.</param>
        /// <param name="side">The side.</param>
        /// <param name="sessionData">The session data.</param>
        /// <returns>True if a microphone input source is used, otherwise false.</returns>
        private bool IsMicrophoneOn(ProgramId programId, StrictSide side, SessionData sessionData)
        {
            // Without product registers for the side, no program counts as having the microphone
            // on, so the result stays double.MinValue and invalid.
            if (!sessionData.HISystemConfiguration.HIProdRegs.HasSide(side))
            {
                return false;
            }

            // A missing program unit, "InputSource" unit or "MicrophoneInput" entry yields null,
            // and null compares unequal to "Off", so the microphone counts as on. Duplicates of
            // any of them make SingleOrDefault throw.
            var prodRegsProgramUnit = sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits?.SingleOrDefault(p => p.ProgramId == programId);
            var prodRegsUnit = prodRegsProgramUnit?.ProgramUnits?.SingleOrDefault(pu => pu.Name == "InputSource");
            // StringValue has no null-conditional, so a unit whose StringValue is null throws
            // here.
            var stringProdRegs = prodRegsUnit?.StringValue.SingleOrDefault(sv => sv.Name == "MicrophoneInput");
            // Only the exact, case-sensitive value "Off" switches the program out.
            return stringProdRegs?.Value != "Off";
        }
    }
}
