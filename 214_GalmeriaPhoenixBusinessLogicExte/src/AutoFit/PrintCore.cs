/*
 * Exposes print data for the AutoFit report as a singleton export and routes each call to the
 * matching collaborator. Print curves come from the curves provider. Storing, snapshotting and
 * restoring print data go to the print data accessor. Per-side report data is built by a factory
 * that receives the REM procedure, the logger and the REM features provider. The remaining methods
 * read the insertion-gain and speechmapping records on the clinical patient directly, either to
 * pick out usable REUG spectra or to decide whether any side has curves worth printing. Every
 * dependency is lazy and is not resolved until first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    using RemData = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemData;
    [Export(typeof(IPrintCore), IsSingleton = true)]
    internal class PrintCore : IPrintCore, ILoggable
    {
        /// <summary>
        /// The Lazy wrappers defer creating each dependency until its Value is first read; the
        /// logger is optional and may be null.
        /// </summary>
        private readonly Lazy<IAutoFitPrintCurvesProvider> autoFitPrintCurvesProvider;
        private readonly Lazy<IPrintDataAccessor> printDataAccessor;
        private readonly Lazy<IRemFeaturesProvider> remFeaturesProvider;
        private readonly Lazy<ILogging<PrintCore>> logging;

        /// <summary>
        /// Null when no logger was injected, because the constructor parameter defaults to null.
        /// </summary>
        public ILogging Logging
        {
            get { return logging?.Value; }
        }

        [ImportingConstructor]
        public PrintCore(Lazy<IAutoFitPrintCurvesProvider> autoFitPrintCurvesProvider,
            Lazy<IPrintDataAccessor> printDataAccessor,
            Lazy<IRemFeaturesProvider> remFeaturesProvider,
            [Instance(IsOptional = true)]
            Lazy<ILogging<PrintCore>> logging = null)
        {
            this.autoFitPrintCurvesProvider = autoFitPrintCurvesProvider;
            this.printDataAccessor = printDataAccessor;
            this.remFeaturesProvider = remFeaturesProvider;
            this.logging = logging;
        }

        public AutoFitPrintCurve[] GetPrintCurves(SessionData sessionData, RemProcedure remProcedure, StrictSide side, ResponseType responseType)
        {
            ClinicalPatient patient = sessionData.ClientData.ClinicalPatient;
            return autoFitPrintCurvesProvider.Value.GetPrintCurves(patient, remProcedure, side, responseType);
        }

        /// <summary>
        /// A side stays at its default value unless it holds a REUG spectrum with at least two
        /// frequencies; when the insertion-gain records are missing, the empty result is returned.
        /// </summary>
        public Sideable<Spectrum> GetPrintReug(SessionData sessionData)
        {
            Sideable<Spectrum> result = new Sideable<Spectrum>();
            Sideable<BusinessLogic.AutoFitPrintData> autoFitPrintData = sessionData.ClientData.ClinicalPatient?.AutoFitPrintData;
            if (autoFitPrintData == null)
                return result;

            // A spectrum with zero or one frequency point is skipped. Example: a left spectrum
            // with 1 frequency and a right one with 12 leaves Left at its default and copies
            // Right.
            if (autoFitPrintData.Left.REUGMeasurement != null &&
                autoFitPrintData.Left.REUGMeasurement.Frequencies.Count() > 1)
            {
                result.Left = autoFitPrintData.Left.REUGMeasurement;
            }

            if (autoFitPrintData.Right.REUGMeasurement != null &&
                autoFitPrintData.Right.REUGMeasurement.Frequencies.Count() > 1)
            {
                result.Right = autoFitPrintData.Right.REUGMeasurement;
            }

            return result;
        }

        /// <summary>
        /// When no procedure is passed, the procedure stored in the data store is used. Any
        /// procedure other than InsertionGain or SpeechMapping gives false.
        /// </summary>
        public bool HasAutoFitPrintReportResults(SessionData sessionData, RemProcedure? remProcedure = null)
        {
            // An explicit procedure overrides the stored one; for example, passing SpeechMapping
            // checks the speechmapping records even if the accessor holds InsertionGain.
            var activeRemProcedure = remProcedure ?? printDataAccessor.Value.GetRemProcedure(sessionData);
            if (activeRemProcedure == RemProcedure.InsertionGain)
            {
                return AutoFitPrintDataContainsGraphsInfo(
                    sessionData.ClientData.ClinicalPatient.AutoFitPrintData);
            }

            return activeRemProcedure == RemProcedure.SpeechMapping &&
                   AutoFitPrintDataContainsGraphsInfo(
                       sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData);
        }

        public void SetReugForPrint(SessionData sessionData, params StrictSide[] sides)
        {
            printDataAccessor.Value.SetReugForPrint(sessionData, sides);
        }

        /// <summary>
        /// Iterates every StrictSide value and assigns whatever the factory returns for that side
        /// as is.
        /// </summary>
        public Sideable<AutoFitPrintData> GetAutoFitPrintData(SessionData sessionData, RemProcedure remProcedure)
        {
            Sideable<AutoFitPrintData> printData = new Sideable<AutoFitPrintData>();
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                printData.Assign(side, CreateSidePrintData(sessionData, side, remProcedure));
            }

            return printData;
        }

        /// <summary>
        /// True as soon as any side holds a record with graph data; a null Sideable or a null side
        /// record counts as no data.
        /// </summary>
        private bool AutoFitPrintDataContainsGraphsInfo(Sideable<BusinessLogic.AutoFitPrintData> autoFitPrintData)
        {
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                BusinessLogic.AutoFitPrintData printData = autoFitPrintData?.Value(side);
                if (printData != null && AutoFitPrintDataContainsGraphsInfo(printData))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A record has graphs if any of its six manual or automatic REAG measured input curves is
        /// set.
        /// </summary>
        private bool AutoFitPrintDataContainsGraphsInfo(BusinessLogic.AutoFitPrintData autoFitPrintData)
        {
            if (autoFitPrintData.REAGManualMeasuredInput != null ||
                autoFitPrintData.REAGManualMeasuredLowInput != null ||
                autoFitPrintData.REAGManualMeasuredHighInput != null)
                return true;

            if (autoFitPrintData.REAGMeasuredInput != null ||
                autoFitPrintData.REAGMeasuredLowInput != null ||
                autoFitPrintData.REAGMeasuredHighInput != null)
                return true;

            return false;
        }

        private bool AutoFitPrintDataContainsGraphsInfo(Sideable<SpeechmappingPrintData> speechmappingPrintData)
        {
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                SpeechmappingPrintData printData = speechmappingPrintData?.Value(side);
                if (printData != null && AutoFitPrintDataContainsGraphsInfo(printData))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Only aided measurements from the speechmapping procedure with the insertion spectrum
        /// type count; a null measurement collection means no graphs.
        /// </summary>
        private bool AutoFitPrintDataContainsGraphsInfo(SpeechmappingPrintData speechmappingPrintData)
        {
            if (speechmappingPrintData.AidedMeasurements == null)
                return false;

            return speechmappingPrintData.AidedMeasurements
                .OfProcedure(AutoFitProcedure.Speechmapping)
                .OfType(AutoFitSpectrumType.Insertion).Any();
        }

        /// <summary>
        /// A new factory is built on every call, so nothing is cached between sides or procedures;
        /// the REM features provider is resolved here on first use.
        /// </summary>
        private AutoFitPrintData CreateSidePrintData(SessionData sessionData, StrictSide side, RemProcedure remProcedure)
        {
            AutoFitPrintDataFactory factory = new AutoFitPrintDataFactory(remProcedure, this.Log(), this.remFeaturesProvider.Value);
            return factory.Create(sessionData, side);
        }

        /// <summary>
        /// This method and the ones after it forward their arguments unchanged to the print data
        /// accessor, which stores the print data and its snapshots.
        /// </summary>
        public void RemoveAutomaticMeasurementsFromPrintData(SessionData sessionData, IEnumerable<StrictSide> sides)
        {
            printDataAccessor.Value.RemoveAutomaticMeasurementsFromPrintData(sessionData, sides);
        }

        public void SaveReugToPrintData(SessionData sessionData, Sideable<RemData> remData)
        {
            printDataAccessor.Value.SaveReugToPrintData(sessionData, remData);
        }

        public void SaveReagToPrintData(SessionData sessionData, StrictSide side,
            Dictionary<int, Spectrum> insertionTargetSpectrums, Dictionary<int, Spectrum> inSituTargetSpectrums,
            bool applyMeasurement, bool applyManualMeasurement, bool isManualMeasurementSelected)
        {
            printDataAccessor.Value.SaveReagToPrintData(sessionData, side,
                insertionTargetSpectrums, inSituTargetSpectrums, applyMeasurement, applyManualMeasurement, isManualMeasurementSelected);
        }

        public void SaveSpeechmappingToPrintData(SessionData sessionData, StrictSide side, Spectrum htlSpectrum, Spectrum uclSpectrum)
        {
            printDataAccessor.Value.SaveSpeechmappingToPrintData(sessionData, side, htlSpectrum, uclSpectrum);
        }

        public void CreateInitialPrintDataSnapshot(SessionData sessionData)
        {
            printDataAccessor.Value.CreateInitialPrintDataSnapshot(sessionData);
        }

        public void CreatePrintDataSnapshot(SessionData sessionData, StrictSide side)
        {
            printDataAccessor.Value.CreatePrintDataSnapshot(sessionData, side);
        }

        public void RestorePrintData(SessionData sessionData, StrictSide side)
        {
            printDataAccessor.Value.RestorePrintData(sessionData, side);
        }
    }
}
