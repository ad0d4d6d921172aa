/*
 * Turns a fitting session's clinical patient data and instrument selection into the objects a
 * Verifit measurement exchanges with the device layer. GetClfsAudiologicalData is the main path:
 * it runs one private getter per SetupConfiguration property, and each getter walks SessionData
 * down to the value it needs. The earpiece type and vent diameter getters also query the HIPC
 * model, and the RECD setup may ask the real-ear engine for a predicted RECD.
 * GetVerifitMeasuredRECD and SetVerifitMeasuredRECD move a Verifit-measured RECD out of and into
 * the per-side real-ear data, which is the only write to session data here.
 */
using System.Linq;
// using Syrora.AudiologyService.Contracts;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// Exported with IsSingleton false; the Factory delegate lets callers create an instance by
    /// passing only the fitting session id, with the other constructor arguments supplied by
    /// composition.
    /// </summary>
    [Export(typeof(AudiometricDataContext), IsSingleton = false)]
    internal class AudiometricDataContext : SessionDataContextBase, IAudiometricSessionDataContext
    {
        /// <summary>
        /// Used only by GetFittingApplicationRECD, to predict an RECD when the side's stored data
        /// origin is not a measured RECD.
        /// </summary>
        private readonly IRealEarEngine realEarEngine;
        private readonly IQueryHipcModel queryHipcModel;

        [ImportingConstructor]
        public AudiometricDataContext(string fittingSessionId, ISessionStorage sessionStorage, IMediumConnectionStorage mediumConnectionStorage, IRealEarEngine realEarEngine, IQueryHipcModel queryHipcModel, [Instance(IsOptional = true)] ILogging<AudiometricDataContext> logging = null)
            : base(sessionStorage, mediumConnectionStorage, logging)
        {
            this.realEarEngine = realEarEngine;
            this.queryHipcModel = queryHipcModel;
            FittingSessionId = fittingSessionId;
        }

        [ImportingFactory]
        public delegate AudiometricDataContext Factory(string fittingSessionId);

        /// <summary>
        /// Returns the stored per-side real-ear data. When any link from SessionData down to
        /// RealEarData is null, it returns a new Sideable with an empty RealEarData on each side
        /// instead. That fallback is not written back to the session.
        /// </summary>
        public Sideable<RealEarData> GetRealEarData()
        {
            var realEarData = SessionData?.ClientData?.ClinicalPatient?.RealEarData;

            if (realEarData is null)
            {
                realEarData = new Sideable<RealEarData>();
                realEarData.Left = new RealEarData();
                realEarData.Right = new RealEarData();
            }

            return realEarData;
        }

        /// <summary>
        /// Builds a new SetupConfiguration on every call. Enum-valued audiometry settings are
        /// passed as their ToString names, and per-side values are paired in Sideable objects.
        /// Unlike GetRealEarData, the getters it uses dereference ClientData and ClinicalPatient
        /// without null checks, so the session must already hold patient data.
        /// </summary>
        public SetupConfiguration GetClfsAudiologicalData()
        {
            // The initializer runs the getters in the order written. ClientAudiogram reads each
            // side through GetAudiogramSet, so an excluded BC audiogram becomes a null Bc.
            // SupportedMpoTargets comes from ClfsConfiguration, not from session data.
            var setupConfiguration = new SetupConfiguration
            {
                ClientAgeInMonths = GetClientAgeInMonths(),
                AudiometryMethod = GetAudiometryMethod(),
                AudiometryUnit = GetAudiometryUnit(),
                Transducer = GetAudiometryTransducer(),
                LanguageTonality = GetLanguageTonality(),
                InstrumentStyle = GetInstrumentStyle(),
                AbrCorrections = GetAbrCorrections(),
                ClientAudiogram = new Sideable<AudiogramSetup>()
                {
                    Left = ConvertToDeviceAudiogram(GetAudiogramSet(StrictSide.Left)),
                    Right = ConvertToDeviceAudiogram(GetAudiogramSet(StrictSide.Right))
                },
                SupportedLevels = GetSupportedLevels(),
                SupportedMpoTargets = ClfsConfiguration.MpoTargets,
                RECDSetup = CreateRecdSetup(),
                Earpiece = GetEarpiece(),
                EarpieceType = GetEarpieceType(),
                EquivalentVentDiameter = GetEquivalentVentDiameter(),
            };

            return setupConfiguration;
        }

        /// <summary>
        /// Converts the side's stored VerifitRECD into an RECD with the same four fields, or
        /// returns null when none is stored. RealEarData must exist, because this path is not
        /// null-checked.
        /// </summary>
        public RECD GetVerifitMeasuredRECD(StrictSide side)
        {
            var vRecd = SessionData.ClientData.ClinicalPatient.RealEarData.Value(side).VerifitMeasuredRECD;
            if (vRecd is null)
            {
                return null;
            }
            return new RECD
            {
                Earpiece = vRecd.Earpiece,
                RecdType = vRecd.RecdType,
                Source = vRecd.Source,
                Spectrum = vRecd.Spectrum,
            };
        }

        /// <summary>
        /// Replaces the side's stored Verifit RECD with a new VerifitRECD built from the four
        /// fields of recdData, which must not be null.
        /// </summary>
        public void SetVerifitMeasuredRECD(RECD recdData, StrictSide side)
        {
            SessionData.ClientData.ClinicalPatient.RealEarData.Value(side).VerifitMeasuredRECD = new VerifitRECD()
            { 
                Earpiece = recdData.Earpiece,
                RecdType = recdData.RecdType,
                Source = recdData.Source,
                Spectrum = recdData.Spectrum,
            };
        }

        /// <summary>
        /// A missing IsBCAudiogramExcluded counts as not excluded, so the stored set is returned
        /// unchanged.
        /// </summary>
        private AudiogramSet GetAudiogramSet(StrictSide side)
        {
            var audiogramSet = SessionData.ClientData.ClinicalPatient.MeasuredAudiograms.Value(side);
            if (SessionData.ClientData.ClinicalPatient.IsBCAudiogramExcluded?.Value(side) ?? false)
            {
                // BC is cleared on the result of Copy, not on the set held in session data, so the
                // exclusion affects only this read.
                audiogramSet = audiogramSet.Copy();
                audiogramSet.BCAudiogram = null;
            }

            return audiogramSet;
        }

        private RealEarDataOrigin GetRECDOrigin(StrictSide side)
        {
            return SessionData.ClientData.ClinicalPatient.RealEarData.Value(side).DataOriginRECD;
        }

        private Spectrum GetRECDMeasured(StrictSide side)
        {
            return SessionData.ClientData.ClinicalPatient.RealEarData.Value(side).MeasuredRECD;
        }

        private RECDMeasurementSetup GetRECDMeasurementSetup(StrictSide side)
        {
            return SessionData.ClientData.ClinicalPatient.RealEarData.Value(side).RECDMeasurementSetup;
        }

        private AcousticsConfiguration GetRECDMeasurementAcousticsConfiguration(StrictSide side)
        {
            return SessionData.ClientData.ClinicalPatient.RealEarData.Value(side).RECDMeasurementAcousticsConfiguration;
        }

        private InstrumentSelectionData GetInstrument(StrictSide side)
        {
            return SessionData.InstrumentSelection.Value(side);
        }

        private string GetRationaleName(StrictSide side, ProgramId programId)
        {
            return SessionData.InstrumentSelection.Value(side).Programs[programId].RationaleName;
        }

        private GenderId GetClientGender()
        {
            return SessionData.ClientData.ClinicalPatient.Gender;
        }

        private string GetAudiometryMethod()
        {
            return SessionData.ClientData.ClinicalPatient.Audiometry.AudiometryMethod.ToString();
        }

        private string GetAudiometryUnit()
        {
            return SessionData.ClientData.ClinicalPatient.Audiometry.AudiometryUnit.ToString();
        }

        private int GetClientAgeInMonths()
        {
            return SessionData.ClientData.ClinicalPatient.AgeInMonths;
        }

        private string GetAudiometryTransducer()
        {
            return SessionData.ClientData.ClinicalPatient.Audiometry.AudiometryTransducer.ToString();
        }

        private string GetLanguageTonality()
        {
            return SessionData.ClientData.ClinicalPatient.LanguageCategory.ToString();
        }

        /// <summary>
        /// A side with no selection or no instrument key yields null for that side instead of
        /// throwing; GetEarpiece follows the same pattern.
        /// </summary>
        private Sideable<string> GetInstrumentStyle()
        {
            var style = new Sideable<string>();
            style.Left = SessionData.InstrumentSelection.Left?.InstrumentKey?.Style();
            style.Right = SessionData.InstrumentSelection.Right?.InstrumentKey?.Style();
            return style;
        }

        private Sideable<string> GetEarpiece()
        {
            var earpiece = new Sideable<string>();
            earpiece.Left = SessionData.InstrumentSelection.Left?.InstrumentKey?.Earpiece();
            earpiece.Right = SessionData.InstrumentSelection.Right?.InstrumentKey?.Earpiece();
            return earpiece;
        }

        private Sideable<string> GetEarpieceType()
        {
            return new Sideable<string>()
            {
                Left = GetEarpieceType(StrictSide.Left),
                Right = GetEarpieceType(StrictSide.Right)
            };
        }

        /// <summary>
        /// Returns null without an instrument key. Otherwise it asks the HIPC model for the
        /// HIPC.Earpiece.Type property of the key's earpiece, within the key's hearing device
        /// configuration.
        /// </summary>
        private string GetEarpieceType(StrictSide side)
        {
            var instrumentConfiguration = SessionData.InstrumentSelection.Value(side)?.InstrumentKey;
            if (instrumentConfiguration == null)
            {
                return null;
            }

            return queryHipcModel.GetHipcPropertyValue<string>(instrumentConfiguration.ToHearingDeviceConfiguration(), instrumentConfiguration.Earpiece(), "HIPC.Earpiece.Type");
        }

        private Sideable<double> GetEquivalentVentDiameter()
        {
            return new Sideable<double>()
            {
                Left = GetEquivalentVentDiameter(StrictSide.Left),
                Right = GetEquivalentVentDiameter(StrictSide.Right)
            };
        }

        /// <summary>
        /// Returns -1 without an instrument key. The HIPC equivalent diameter is used when it is
        /// zero or more. A negative result becomes 100 only when ShouldIgnoreNoneVentSetting holds;
        /// otherwise it is returned as is. Example: a query result of 2.5 is returned directly,
        /// while -1 with vent HIPC.Vent.None and an open dome earpiece becomes 100.
        /// </summary>
        private double GetEquivalentVentDiameter(StrictSide side)
        {
            var instrumentConfiguration = SessionData.InstrumentSelection.Value(side)?.InstrumentKey;
            if (instrumentConfiguration == null)
            {
                return -1;
            }

            var instrumentHipc = instrumentConfiguration.ToHearingDeviceConfiguration();
            var vent = instrumentConfiguration.Vent();
            var returned = queryHipcModel.GetHipcPropertyValue<double>(instrumentHipc, vent, "HIPC.Vent.EquivalentDiameter");
            if (returned >= 0)
            {
                return returned;
            }

            if (ShouldIgnoreNoneVentSetting(instrumentConfiguration))
            {
                return 100;
            }

            return returned;
        }

        /// <summary>
        /// Equals is called on the literal strings, so a null vent or earpiece gives false instead
        /// of an exception.
        /// </summary>
        private bool ShouldIgnoreNoneVentSetting(HipcConfiguration instrument)
        {
            var isNoneVent = "HIPC.Vent.None".Equals(instrument.Vent());
            var earpiece = instrument.Earpiece();
            var isOpenDome = "HIPC.Earpiece.OpenDome".Equals(earpiece);
            return isNoneVent && isOpenDome;
        }

        /// <summary>
        /// Each of AC, BC and UCL is copied and cast back to Spectrum, and a missing audiogram
        /// stays null. The set itself must not be null.
        /// </summary>
        private static AudiogramSetup ConvertToDeviceAudiogram(AudiogramSet audiogramSet)
        {
            var ret = new AudiogramSetup();
            ret.Ac = (Spectrum)audiogramSet.ACAudiogram?.Copy();
            ret.Bc = (Spectrum)audiogramSet.BCAudiogram?.Copy();
            ret.Ucl = (Spectrum)audiogramSet.UCLAudiogram?.Copy();
            return ret;
        }

        /// <summary>
        /// Returns null when the side has no instrument selection. When the data origin is
        /// RealEarDataOrigin.RECD, it returns the stored measured RECD. Otherwise it returns a
        /// prediction from the real-ear engine that uses the default program's rationale.
        /// </summary>
        private Spectrum GetFittingApplicationRECD(StrictSide side)
        {
            var instrumentSelection = GetInstrument(side);

            if (instrumentSelection == null)
            {
                return null;
            }
            if (GetRECDOrigin(side) == RealEarDataOrigin.RECD)
            {
                return GetRECDMeasured(side);
            }

            var clientAgeInMonths = GetClientAgeInMonths();
            var clientGender = GetClientGender();
            var rationale = GetRationaleName(side, ProgramId.Default);
            var recdMeasurementSetup = GetRECDMeasurementSetup(side);
            var recdMeasurementAcousticsConfiguration = GetRECDMeasurementAcousticsConfiguration(side);

            // A missing acoustics configuration passes null acoustic options instead of failing.
            return realEarEngine.GetPredictedRECD(instrumentSelection.InstrumentKey, clientAgeInMonths, clientGender, rationale,
                recdMeasurementSetup, recdMeasurementAcousticsConfiguration?.AcousticOptions);
        }

        /// <summary>
        /// Union drops duplicates and keeps first-seen order, so preferred levels come first:
        /// preferred {A, B} with MPO levels {B, C} yields {A, B, C}.
        /// </summary>
        private LevelId[] GetSupportedLevels()
        {
            return ClfsConfiguration.GetPreferredLevels(SessionData).Union(ClfsConfiguration.MpoMeasurementLevels)
                .ToArray();
        }

        /// <summary>
        /// Both sides start with an empty RECDSetup, so a side absent from the instrument selection
        /// still gets a non-null setup. Each selected side is then replaced by a setup built from
        /// its fitting application RECD, the measurement setup as a string, and its
        /// Verifit-measured RECD.
        /// </summary>
        private Sideable<RECDSetup> CreateRecdSetup()
        {
            var recdSetup = new Sideable<RECDSetup>() {Left = new RECDSetup(), Right = new RECDSetup()};
            var sides = SessionData.InstrumentSelection.StrictSides();
            foreach (var side in sides)
            {
                if (sides.Contains(side))
                {
                    var setup = new RECDSetup()
                    {
                        FittingApplicationRECDData = GetFittingApplicationRECD(side),
                        FittingApplicationRECDMeasurementSetup = GetRECDMeasurementSetup(side).ToString(),
                        VerifitMeausuredRECD = GetVerifitMeasuredRECD(side),
                    };
                    recdSetup.Assign(side, setup);
                }
            }

            return recdSetup;
        }

        /// <summary>
        /// Returns null for every other method and unit combination, so stored corrections are not
        /// sent in those cases.
        /// </summary>
        private Spectrum GetAbrCorrections()
        {
            // We can only apply ABR corrections when guessing thresholds
            // and units are HL
            if (SessionData.ClientData.ClinicalPatient.Audiometry.AudiometryMethod == AudiometryMethod.Guessing
                && SessionData.ClientData.ClinicalPatient.Audiometry.AudiometryUnit == AudiometryUnit.dBHL)
            {
                return SessionData.ClientData.ClinicalPatient.ABRCorrections;
            }

            return null;
        }
    }
}
