/*
 * Reads and writes auto-fit calibration data held in a session's temporary storage. Acquired flags
 * and acquisition dates live in AutoFitManagerState, and tube calibration spectra live in the
 * TubeCalibration array of AutoFitGraphData. Each REM measurement is split into an input and an
 * output spectrum, keyed by type, input level, side and procedure, and merged into that array.
 * Every update replaces the stored array or object with a new value instead of editing entries in
 * place.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using RemData = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemData;

[Export(typeof(ICalibrationDataAccessor), IsSingleton = true)]
internal class CalibrationDataAccessor : CommonDataAccessor, ICalibrationDataAccessor
{
    /// <summary>
    /// All arguments are passed to the CommonDataAccessor base, which supplies the connection
    /// lookups, temporary-session access and spectrum helpers used here.
    /// </summary>
    [ImportingConstructor]
    public CalibrationDataAccessor(
        Lazy<IRemConnectionStorage> remConnectionStorage,
        Lazy<IMediumConnectionStorage> mediumConnectionStorage,
        [Instance(IsOptional = true)] ILogging<CalibrationDataAccessor> logging = null) : base(remConnectionStorage, mediumConnectionStorage, logging)
    { }

    ///<inheritdoc />
    public void SetIsCalibrationAcquired(SessionData sessionData, bool isCalibrationDone, StrictSide side)
    {
        AutoFitManagerState temporarySession = GetTemporarySession<AutoFitManagerState>(sessionData);
        // The flags can be null until SetDefaultIsCalibrationAcquired creates them. In that case
        // the update is skipped rather than creating the flags here.
        if (temporarySession.IsCalibrationAcquired == null)
        {
            return;
        }

        temporarySession.IsCalibrationAcquired.Assign(side, isCalibrationDone);
    }

    /// <inheritdoc />
    public void SetDefaultIsCalibrationAcquired(SessionData sessionData)
    {
        AutoFitManagerState temporarySession = GetTemporarySession<AutoFitManagerState>(sessionData);
        temporarySession.IsCalibrationAcquired = new Sideable<bool>();
    }

    /// <inheritdoc />
    public Sideable<bool> IsCalibrationAcquired(SessionData sessionData)
    {
        // Returns the stored instance directly, which can be null if the defaults were never set.
        AutoFitManagerState temporarySession = GetTemporarySession<AutoFitManagerState>(sessionData);
        return temporarySession.IsCalibrationAcquired;
    }

    ///<inheritdoc />
    public void ClearCalibration(SessionData sessionData, StrictSide side, AutoFitProcedure procedure)
    {
        AutoFitGraphData autoFitGraphData = GetTemporarySession<AutoFitGraphData>(sessionData);

        // The entries matching the side and procedure are passed to ClearSpectrum, and its result
        // replaces the whole TubeCalibration array.
        autoFitGraphData.TubeCalibration = ClearSpectrum(
            autoFitGraphData.TubeCalibration,
            autoFitGraphData.TubeCalibration.OfSide(side).OfProcedure(procedure));
    }

    ///<inheritdoc />
    public void SaveTubeCalibrationCurve(SessionData sessionData, Sideable<RemData> remData)
    {
        // The procedure is resolved once, so every side in this call is stored under the same
        // procedure.
        AutoFitProcedure procedure = AutoFitConverter.ToAutoFitProcedure(GetRemProcedure(sessionData));

        // For each side present, the input spectrum is merged before the output spectrum.
        foreach (StrictSide side in remData.StrictSides())
        {
            MeasurementSpectrums measurementSpectrums = GetCalibrationInputOutputSpectrum(remData.Value(side), side, procedure);
            UpdateCalibrationSpectrum(sessionData, measurementSpectrums.Input);
            UpdateCalibrationSpectrum(sessionData, measurementSpectrums.Output);
        }
    }

    /// <inheritdoc />
    public Sideable<DateTime?> GetAcquiredCalibrationDates(SessionData sessionData)
    {
        AutoFitManagerState autoFitManagerState = CommonDataAccessor.GetTemporarySession<AutoFitManagerState>(sessionData);
        return autoFitManagerState.AcquiredCalibrationDate;
    }

    /// <inheritdoc />
    public void SetAcquiredCalibrationDate(SessionData sessionData, Sideable<DateTime?> acquiredDate)
    {
        AutoFitManagerState autoFitManagerState = CommonDataAccessor.GetTemporarySession<AutoFitManagerState>(sessionData);
        // Replaces the dates for both sides at once, so a null side in acquiredDate overwrites any
        // earlier date for that side.
        autoFitManagerState.AcquiredCalibrationDate = acquiredDate;
    }

    private void UpdateCalibrationSpectrum(SessionData sessionData, AutoFitSpectrum autoFitSpectrum)
    {
        AutoFitGraphData autoFitGraphData = CommonDataAccessor.GetTemporarySession<AutoFitGraphData>(sessionData);
        // The array returned by UpdateSpectrumArray replaces the stored TubeCalibration array.
        autoFitGraphData.TubeCalibration = UpdateSpectrumArray(autoFitGraphData.TubeCalibration, autoFitSpectrum);
    }

    /// <summary>
    /// Both spectra share the same Id fields except SpectrumType. Each Id carries the converted
    /// input level category together with the raw InputLevel value.
    /// </summary>
    private MeasurementSpectrums GetCalibrationInputOutputSpectrum(RemData remData, StrictSide side, AutoFitProcedure procedure)
    {
        AutoFitInputLevel inputLevel = AutoFitConverter.ConvertToAutoFitInputLevel(remData.InputLevel);
        AutoFitSpectrum inputSpectrum = new AutoFitSpectrum
        {
            Id = new AutoFitSpectrumId
            {
                SpectrumType = AutoFitSpectrumType.Input,
                InputLevel = inputLevel,
                InputLevelValue = remData.InputLevel,
                Side = side,
                Procedure = procedure
            },
            Spectrum = remData.InputSpectrum,
        };

        AutoFitSpectrum outputSpectrum = new AutoFitSpectrum
        {
            Id = new AutoFitSpectrumId
            {
                SpectrumType = AutoFitSpectrumType.Output,
                InputLevel = inputLevel,
                InputLevelValue = remData.InputLevel,
                Side = side,
                Procedure = procedure
            },
            Spectrum = remData.OutputSpectrum,
        };

        return new MeasurementSpectrums(inputSpectrum, outputSpectrum);
    }
}
