/*
 * Declares the Speechmap contract and the option and result types it passes. Request methods
 * return bool, and their data come back through events with matching names, such as getClientData
 * with onGetClientData or calculateTargets with onCalculateTargets. Every option type is a
 * key/title pair, and options nest: configs hold modes, sides and test numbers; a mode holds
 * instruments with ventings, stimuli with levels, targets with transducers, language types and
 * binaural choices, plus RECD types and earpieces. Progress and results carry separate left and
 * right curves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Gallavia.Audiometry;
using Gallavia.Exceptions;

namespace Gallavia.Speechmap
{
    /// <summary>Called with the equalizer before equalization (mute) and after it (unmute).</summary>
    public delegate void MuteHearingInstrument(IEqualizer equalizer);
    public delegate void UnmuteHearingInstrument(IEqualizer equalizer);

    public interface ISpeechmap
    {
        bool getAppConfigurations(bool ShowCalibratedSpeechOnly);
        bool setClientData(IMode mode, Prescription prescription);
        bool getClientData();
        bool getMeasuredRECD(ISide side);
        bool getScreenCapture(IMode mode, ISide side);
        bool getTestResults(IMode mode, ISide side, ITestNumber testnumber);
        bool isCalibrated(IMode mode, ISide side);
        bool isEqualized(IMode mode, ISide side);
        bool calculateTargets(IStimulus stimulus, ILevel level, ISide side);
        /// <summary>
        /// duration is nullable and both callbacks default to null, so a caller may leave out any
        /// of the three.
        /// </summary>
        bool setMeasurementTest(IMode mode, ISide side, ITestNumber testnumber, IStimulus stimulus, ILevel level, double? duration, MuteHearingInstrument muteHearingInstrument = null, UnmuteHearingInstrument unmuteHearingInstrument = null);
        bool cancelTest();
        bool cancelBinauralSoundFieldAssist();
        bool cancelProbeGUIDE();
        bool sendErrorCode(ErrorEnum error);

        event EventHandler<ServerException> onServerException;
        event EventHandler<Gallavia.Exceptions.ApplicationException> onApplicationException;
        event EventHandler<UnknownException> onUnknownException;
        event EventHandler<ISpeechmapConfigs> onSpeechmapConfigs;
        event EventHandler<bool> onSetClientData;
        event EventHandler<Prescription> onGetClientData;
        event EventHandler<Assessment> onGetMeasuredRECD;
        event EventHandler<bool> onCalibrated;
        event EventHandler<IEqualizedResults> onEqualized;
        event EventHandler<IMeasurementResults> onCalculateTargets;
        event EventHandler<bool> onCancelTest;
        event EventHandler<IMeasurementProgress> onMeasurementProgress;
        event EventHandler<IMeasurementResults> onMeasurementResults;
        event EventHandler<Image> onScreenCapture;
        event EventHandler<bool> onBinauralSoundFieldAssist;
    }

    /// <summary>The equalizer handed to the mute/unmute callbacks; it carries no members.</summary>
    public interface IEqualizer
    {
    }

    /// <summary>
    /// In the simulator, sides and testnumbers come from one shared table: three sides for the VF2
    /// model and two otherwise, and four test numbers keyed "1" to "4".
    /// </summary>
    public interface ISpeechmapConfigs
    {
        List<IMode> modes { get; }
        List<ISide> sides { get; }
        List<ITestNumber> testnumbers { get; }
    }

    /// <summary>
    /// In the simulator the key is "rem" or "srem" and each mode gets its own lists, so options can
    /// differ by mode: the test-box mode lists bteha2 and bteha1 where the on-ear mode lists bte.
    /// </summary>
    public interface IMode
    {
        string key { get; }
        string title { get; }
        List<IInstrument> instruments { get; }
        List<IStimulus> stimuli { get; }
        List<ITarget> targets { get; }
        List<IRECDType> recdtypes { get; }
        List<IRECDEarpiece> recdearpieces { get; }
    }

    public interface ISide
    {
        string key { get; }
        string title { get; }
    }

    public interface ITestNumber
    {
        string key { get; }
        string title { get; }
    }

    public interface IInstrument
    {
        string key { get; }
        string title { get; }
        List<IVenting> ventings { get; }
    }

    public interface IVenting
    {
        string key { get; }
        string title { get; }
    }

    /// <summary>
    /// In the simulator a VF2 speech stimulus carries seven levels, other models six, and MPO just
    /// one.
    /// </summary>
    public interface IStimulus
    {
        string key { get; }
        string title { get; }
        List<ILevel> levels { get; }
    }

    public interface ILevel
    {
        string key { get; }
        string title { get; }
    }

    /// <summary>
    /// Option sets vary per target: in the simulator nal-nl2 offers three transducers while
    /// dsladult offers eight.
    /// </summary>
    public interface ITarget
    {
        string key { get; }
        string title { get; }
        List<ITransducer> transducers { get; }
        List<ILanguageType> languagetypes { get; }
        List<IBinaural> binaural { get; }
    }

    public interface ITransducer
    {
        string key { get; }
        string title { get; }
    }

    public interface ILanguageType
    {
        string key { get; }
        string title { get; }
    }

    public interface IBinaural
    {
        string key { get; }
        string title { get; }
    }

    public interface IRECDType
    {
        string key { get; }
        string title { get; }
    }

    public interface IRECDEarpiece
    {
        string key { get; }
        string title { get; }
    }

    /// <summary>
    /// The three flags are independent bools; none is derived from the others here.
    /// </summary>
    public interface IEqualizedResults
    {
        bool left { get; }
        bool right { get; }
        bool binaural { get; }
    }

    /// <summary>
    /// Holds six per-ear curves and a nullable percentage; the left and right groups have the same
    /// three curve kinds, so code reading one ear can mirror the other.
    /// </summary>
    public interface IMeasurementProgress
    {
        ICurve left_ltass { get; }
        ICurve left_percentile30 { get; }
        ICurve left_percentile99 { get; }
        ICurve right_ltass { get; }
        ICurve right_percentile30 { get; }
        ICurve right_percentile99 { get; }
        int? percentage { get; }
    }

    /// <summary>
    /// Adds per-ear target curves and two nullable numbers per ear to the progress curves, so each
    /// ear can lack a value on its own.
    /// </summary>
    public interface IMeasurementResults
    {
        ICurve left_targets { get; }
        ICurve left_ltass { get; }
        ICurve left_percentile30 { get; }
        ICurve left_percentile99 { get; }
        double? left_aidedsii { get; }
        double? left_unaidedsii { get; }
        ICurve right_targets { get; }
        ICurve right_ltass { get; }
        ICurve right_percentile30 { get; }
        ICurve right_percentile99 { get; }
        double? right_aidedsii { get; }
        double? right_unaidedsii { get; }
    }
}
