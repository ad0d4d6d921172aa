/*
 * For each side, the read path builds a measured and a predicted RECD from the patient's stored
 * real-ear data, and falls back to a default record when none is stored. The write path compares
 * incoming data with the stored record and updates only the sides that differ. Prediction goes
 * through the lazily resolved real ear engine, so the engine is created only when a side with an
 * instrument and a patient is read. Writes return the changed sides plus a represcription case
 * that lists which sides need their user programs represcribed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.MeasurementDataEngine
{
    /// <summary>
    /// Reads and writes the client's RECD (real-ear-to-coupler difference) in the session's clinical patient: the measured
    /// curve, its origin and measurement setup, and the curve the real ear engine predicts for the side's instrument.
    /// </summary>
    [Export(typeof(IMeasurementDataEngine), IsSingleton = true)]
    internal class MeasurementDataEngine : IMeasurementDataEngine
    {
        /// <summary>
        /// Lazy so the engine is resolved only on the first prediction.
        /// </summary>
        private readonly Lazy<IRealEarEngine> realEarEngine;

        [ImportingConstructor]
        public MeasurementDataEngine(Lazy<IRealEarEngine> realEarEngine)
        {
            this.realEarEngine = realEarEngine;
        }

        public Sideable<ClientRECDData> GetClientRECDDataFromSessionData(SessionData sessionData)
        {
            var result = new Sideable<ClientRECDData>();
            // A missing client or patient yields default data on both sides and a null prediction,
            // not an exception.
            var clinicalPatient = sessionData.ClientData?.ClinicalPatient;
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                var realEarData = clinicalPatient?.RealEarData?.Value(side) ?? DefaultRealEarData();
                result.Assign(side, new ClientRECDData
                {
                    Measured = new RECDData { Data = realEarData.MeasuredRECD?.Copy(), ModificationDate = realEarData.ModificationDateRECD },
                    Predicted = new RECDData { Data = PredictedRECD(sessionData, side, realEarData), ModificationDate = realEarData.ModificationDateRECD },
                    SelectedDataOrigin = realEarData.DataOriginRECD,
                    MeasurementSetup = realEarData.RECDMeasurementSetup,
                });
            }

            return result;
        }

        public SetSessionDataResult AddClientRECDToSessionData(Sideable<ClientRECDData> data, SessionData sessionData)
        {
            // Unlike the read path, this path assumes ClientData and ClinicalPatient are present
            // and dereferences them directly.
            var clinicalPatient = sessionData.ClientData.ClinicalPatient;
            // With no stored data yet, both sides start from default records, so the comparison
            // below always has something to compare against.
            clinicalPatient.RealEarData ??= new Sideable<RealEarData> { Left = DefaultRealEarData(), Right = DefaultRealEarData() };
            // In prefitting mode the cause is local fitting for future intended HCP parameters;
            // otherwise it is a changed RECD.
            var cause = sessionData.FittingControlState?.FittingMode == FittingMode.Prefitting
                ? ReprescriptionCause.LocalFittingForFutureIntendedHCPParameters
                : ReprescriptionCause.RECDChanged;
            var result = new SetSessionDataResult
            {
                SessionData = sessionData,
                AffectedSides = new List<StrictSide>(),
                ReprescriptionCase = new ReprescriptionCase(cause, new Sideable<ProgramSlot[]>()),
            };
            // Only sides present in the incoming data are considered; other sides keep their
            // stored values.
            foreach (var side in data.StrictSides())
            {
                var current = clinicalPatient.RealEarData.Value(side) ?? DefaultRealEarData();
                var newData = data.Value(side);
                var measured = newData.Measured?.Data;
                // Two missing curves count as equal; a stored curve against a missing one, or the
                // reverse, counts as changed.
                var spectrumsEqual = current.MeasuredRECD == null ? measured == null : measured != null && current.MeasuredRECD.Equals(measured);
                // An unchanged side keeps its modification date and is left out of AffectedSides.
                if (spectrumsEqual && current.DataOriginRECD == newData.SelectedDataOrigin && current.RECDMeasurementSetup == newData.MeasurementSetup)
                {
                    continue;
                }

                // The prescription follows the RECD in use: a changed origin or setup, or a changed curve in use.
                if ((current.DataOriginRECD != newData.SelectedDataOrigin || current.RECDMeasurementSetup != newData.MeasurementSetup
                     || newData.SelectedDataOrigin == RealEarDataOrigin.Measured) && sessionData.InstrumentSelection?.HasSide(side) == true)
                {
                    // Represcription is requested only for sides that have an instrument, and then
                    // for all user programs.
                    result.ReprescriptionCase.Programs.Assign(side, ProgramSlots.AllUserPrograms);
                }

                // As the REUG is stored (204): the curve is copied, and any change stamps the modification date.
                current.MeasuredRECD = spectrumsEqual ? current.MeasuredRECD : measured?.Copy() ?? EmptySpectrum();
                current.ModificationDateRECD = DateTime.Now;

                current.DataOriginRECD = newData.SelectedDataOrigin;
                current.RECDMeasurementSetup = newData.MeasurementSetup;
                // Writing back is needed when current is a fresh default, because the stored side
                // held nothing.
                clinicalPatient.RealEarData.Assign(side, current);
                result.AffectedSides.Add(side);
            }

            return result;
        }

        /// <summary>Null when the side has no instrument; else the RECD predicted for its default program's rationale.</summary>
        private Spectrum PredictedRECD(SessionData sessionData, StrictSide side, RealEarData realEarData)
        {
            // HasSide is checked before Value, so a side without an instrument gives a null
            // prediction.
            var instrument = sessionData.InstrumentSelection?.HasSide(side) == true ? sessionData.InstrumentSelection.Value(side) : null;
            var clinicalPatient = sessionData.ClientData?.ClinicalPatient;
            if (instrument?.InstrumentKey == null || clinicalPatient == null)
            {
                return null;
            }

            // A missing program list or default program passes a null rationale name to the
            // engine.
            return realEarEngine.Value.GetPredictedRECD(instrument.InstrumentKey, clinicalPatient.AgeInMonths, clinicalPatient.Gender,
                instrument.Programs?[ProgramId.Default]?.RationaleName, realEarData.RECDMeasurementSetup,
                realEarData.RECDMeasurementAcousticsConfiguration?.AcousticOptions);
        }

        /// <summary>
        /// Default record: unknown origins, empty curves, zero-degree azimuth and BTE setup.
        /// </summary>
        private static RealEarData DefaultRealEarData() => new RealEarData
        {
            DataOriginRECD = RealEarDataOrigin.Unknown,
            DataOriginREUG = RealEarDataOrigin.Unknown,
            FreeFieldAngle = FreeFieldAngle.Azimuth0Degrees,
            MeasuredRECD = EmptySpectrum(),
            MeasuredREUG = EmptySpectrum(),
            RECDMeasurementSetup = RECDMeasurementSetup.BTE,
        };

        private static Spectrum EmptySpectrum() => new Spectrum { Frequencies = Array.Empty<double>(), Values = Array.Empty<double>() };
    }
}
