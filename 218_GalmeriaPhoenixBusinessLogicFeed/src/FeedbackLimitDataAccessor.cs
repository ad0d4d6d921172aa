/*
 * Builds per-side views of feedback-limit data kept inside a session's temporary instrument data,
 * adding missing entries to the session objects themselves so that later edits land in the
 * session. Each of the three Sideable properties calls EnsureGenericData before returning its
 * field. The first such call that finds both the HI system configuration and the temporary HI data
 * fills all three fields together. For each side it attaches or repairs a FeedbackLimitHIData
 * value, picks up any measurement data, and reorders the stored program list to match the
 * configured program units.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager
{
    /// <summary>
    /// A data accessor for managing feedback limit data from a session data.
    /// </summary>
    internal class FeedbackLimitDataAccessor : ILoggable
    {
        /// <summary>
        /// Null until EnsureGenericData succeeds. After that it holds the same FeedbackLimitHIData
        /// objects stored in the session's general values, not copies.
        /// </summary>
        private Sideable<FeedbackLimitHIData> hiData;
        private Sideable<Dictionary<ProgramId, FeedbackLimitProgramData>> programData;
        private Sideable<FeedbackMeasurementHIData> hiMeasurementData;

        protected FeedbackLimitDataAccessor([NotNull] SessionData session, [CanBeNull] ILogging logging)
        {
            Session = session;
            Logging = logging;
        }

        public static FeedbackLimitDataAccessor Create([NotNull]SessionData session, [CanBeNull] ILoggerFactory loggerFactory)
        {
            // Logging stays null when no logger factory is given.
            return new FeedbackLimitDataAccessor(session, loggerFactory?.CreateLogging<FeedbackLimitDataAccessor>());
        }

        public ILogging Logging { get; private set; }

        public string SessionId => Session.SessionId;

        [NotNull]
        public virtual SessionData Session { get; }

        public Sideable<FeedbackLimitHIData> HiData
        {
            get
            {
                // Once the fields are set, this call returns right after its null checks. While
                // the session still lacks the required data, the property returns null.
                EnsureGenericData();
                return hiData;
            }
        }
        
        public Sideable<Dictionary<ProgramId, FeedbackLimitProgramData>> ProgramData
        {
            get
            {
                EnsureGenericData();
                return programData;
            }
        }

        public Sideable<FeedbackMeasurementHIData> MeasurementHiData
        {
            get
            {
                EnsureGenericData();
                return hiMeasurementData;
            }
        }

        /// <summary>
        /// Initializes <see cref="hiData"/>, <see cref="programData"/> and <see cref="hiMeasurementData"/> if possible (sessionData does exist with a valid ProdRegs collection).
        /// </summary>
        /// <returns><see langword="true"/> if the data was initialized, <see langword="false"/> if it was already initialized or could not be initialized</returns>
        protected virtual bool EnsureGenericData()
        {
            // All three fields are assigned together further down, so once they are set this
            // returns early for the lifetime of the accessor.
            if (hiData != null && programData != null && hiMeasurementData is not null)
            {
                return false;
            }

            var temporaryData = Session.TemporaryData;
            var hiProdRegs = Session.HISystemConfiguration;

            // Returns without assigning anything, so a later property access tries again once the
            // session data appears.
            if (hiProdRegs?.HIProdRegs == null || temporaryData?.HiData == null)
            {
                return false;
            }

            // The fields are assigned before the loop. A side skipped below is not retried on
            // later calls.
            hiMeasurementData = new();
            hiData = new Sideable<FeedbackLimitHIData>();
            programData = new Sideable<Dictionary<ProgramId, FeedbackLimitProgramData>>();

            foreach (var side in hiProdRegs.HIProdRegs.StrictSides())
            {
                if (!temporaryData.HiData.HasSide(side))
                {
                    // A side present in the configuration but missing from the temporary data is
                    // skipped, so no side entry is assigned for it.
                    this.Log().Error($"Temporary instrument temporaryData not available");
                    continue;
                }

                var currProdRegs = hiProdRegs.HIProdRegs.Value(side);
                var genHiData = temporaryData.HiData.Value(side);
                // Matches by exact name, and the first match wins.
                var genValues = genHiData.GeneralValues?.FirstOrDefault(gdv => gdv.Name == "FeedbackLimitHIData");

                if (genValues == null)
                {
                    // GeneralValues is an array, so a new value is added by copying it into a list
                    // and writing back a fresh array.
                    var values = genHiData.GeneralValues?.ToList() ?? new List<GenericDataValue>();
                    genValues = new GenericDataValue { Name = "FeedbackLimitHIData", Data = new FeedbackLimitHIData(), };
                    values.Add(genValues);
                    genHiData.GeneralValues = values.ToArray();
                }

                // This is an exact type check: null Data or an instance of a derived type is
                // replaced, and the old content is discarded.
                if (genValues.Data?.GetType() != typeof(FeedbackLimitHIData))
                {
                    this.Log().Error("[{0}] Invalid {1} temporaryData found -> generate a new one", side, typeof(FeedbackLimitHIData).Name);
                    genValues.Data = new FeedbackLimitHIData();
                }

                hiData.Assign(side, genValues.Data as FeedbackLimitHIData);

                // Measurement data is never created here. The side gets null when no entry exists
                // or when its Data is not a FeedbackMeasurementHIData.
                hiMeasurementData.Assign(side, genHiData.GeneralValues?.FirstOrDefault(gdv => gdv.Name == "FeedbackMeasurementHiData")?.Data as FeedbackMeasurementHIData);

                // With no program units, the stored program list for this side is cleared and
                // programData gets no entry for the side.
                if (currProdRegs.ProgramUnits == null)
                {
                    genHiData.ProgramData = null;
                    continue;
                }

                if (!programData.HasSide(side))
                {
                    programData.Assign(side, new Dictionary<ProgramId,FeedbackLimitProgramData>());
                }

                var pdUpdated = new List<GenericProgramData>(currProdRegs.ProgramUnits.Length);
                var pdLength = genHiData.ProgramData?.Length ?? 0;
                var pdChanged = false;
                for (var i = 0; i < currProdRegs.ProgramUnits.Length; i++)
                {
                    var tmpProgramProdRegs = currProdRegs.ProgramUnits[i];
                    // Tries the entry at the same index first. For example, with configured units
                    // [A,B,C] and stored [A,C]: A matches at index 0; B misses and is newly
                    // created; C lies past the stored length and is found by search. The list
                    // becomes [A,B,C].
                    var tmpProgramData = i < pdLength && tmpProgramProdRegs.ProgramId == genHiData.ProgramData[i].ProgramId
                        ? genHiData.ProgramData[i]
                        : null;
                    if (tmpProgramData == null)
                    {
                        pdChanged = true;
                        tmpProgramData =
                            genHiData.ProgramData?.FirstOrDefault(tpd => tpd.ProgramId == tmpProgramProdRegs.ProgramId)
                                ?? new GenericProgramData{ProgramId = tmpProgramProdRegs.ProgramId};
                    }

                    var programValues = tmpProgramData.ProgramValues?.FirstOrDefault(gdv => gdv.Name == "FeedbackLimitProgramData");

                    if (programValues == null)
                    {
                        var values = tmpProgramData.ProgramValues?.ToList() ?? new List<GenericDataValue>();
                        programValues = new GenericDataValue { Name = "FeedbackLimitProgramData", Data = new FeedbackLimitProgramData(), };
                        values.Add(programValues);
                        tmpProgramData.ProgramValues = values.ToArray();
                    }

                    if (programValues.Data?.GetType() != typeof(FeedbackLimitProgramData))
                    {
                        this.Log().Error("[{0}] Invalid {1} temporaryData found -> generate a new one", side, typeof(FeedbackLimitProgramData).Name);
                        programValues.Data = new FeedbackLimitProgramData();
                    }

                    // Dictionary.Add throws if the same ProgramId appears twice in ProgramUnits.
                    programData.Value(side).Add(tmpProgramProdRegs.ProgramId, programValues.Data as FeedbackLimitProgramData);
                    pdUpdated.Add(tmpProgramData);
                }

                // The list is written back only when some position needed a search or a new entry.
                if (pdChanged)
                {
                    genHiData.ProgramData = pdUpdated.ToArray();
                }
            }

            // True means the fields were just built on this call.
            return true;
        }
    }
}
