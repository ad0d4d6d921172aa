/*
 * Translates between the hardware abstraction's fitting settings and measurement results and the
 * Gallavia Speechmap object model, in both directions. ToPrescription is the main inbound path. It
 * checks its inputs, then picks a target, transducer, instruments, ventings and binaural option
 * from lists the selected mode or target offers, builds per-side audiometry from spectra, and
 * wraps it all in a Prescription. Most lookups map an enum or string through one of the static
 * tables, then take the first entry in a supplied list whose key matches. Outbound helpers turn
 * curves, RECDs and measurement results back into Spectrum-based outputs, and reverse lookups
 * recover enum IDs from keys. The methods only read the tables and share no other state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Gallavia.Audiometry;
using Gallavia.FittingSystem;
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
	public static class ClfsDataConverter
	{
		/// <summary>
		/// Mode key for on-ear measurement. ToInstrument, GetMode and ToMeasurementMode compare
		/// against the same literal rather than this constant, so a change here must be repeated in
		/// each of them.
		/// </summary>
		public const string OnEarKey = "rem";

		/// <summary>
		/// Mode key for test-box measurement. ToInstrument, GetMode, ToMeasurementMode and
		/// ToVentingBasic compare against the same literal rather than this constant.
		/// </summary>
		public const string TestBoxKey = "srem";

		/// <summary>
		/// Venting keys that ToVentingBasic looks up as literals when no extended venting applies.
		/// </summary>
		private const string BasicOpenVenting = "open";

		private const string BasicOccludingVenting = "occluding";

		/// <summary>
		/// Earpiece type values that ToVentingExtended compares against and that the ventingStyle
		/// column of ExtendedVentings repeats.
		/// </summary>
		private const string EarpieceTypeDome = "HIPC.Earpiece.Type.Dome";

		private const string EarpieceTypeMould = "HIPC.Earpiece.Type.Mould";

		/// <summary>
		/// These earpieces map to the "doubledome" venting whatever the vent diameter is.
		/// </summary>
		private const string EarpiecePowerDome = "HIPC.Earpiece.PowerDome";

		private const string EarpiecePowerPlusDome = "HIPC.Earpiece.PowerPlusDome";

		/// <summary>
		/// Only these ten frequencies survive conversion: ToPoints drops any other rounded
		/// frequency, and CreatePoint throws for it.
		/// </summary>
		private static readonly Dictionary<int, IFrequency> FrequencyMapping = new Dictionary<int, IFrequency>
		{
			{
				250,
				Frequency.Hz250
			},
			{
				500,
				Frequency.Hz500
			},
			{
				750,
				Frequency.Hz750
			},
			{
				1000,
				Frequency.Hz1000
			},
			{
				1500,
				Frequency.Hz1500
			},
			{
				2000,
				Frequency.Hz2000
			},
			{
				3000,
				Frequency.Hz3000
			},
			{
				4000,
				Frequency.Hz4000
			},
			{
				6000,
				Frequency.Hz6000
			},
			{
				8000,
				Frequency.Hz8000
			}
		};

		/// <summary>
		/// Rationale ID to target key. All values are distinct, so the reverse lookup in
		/// ToRationale finds at most one match. ToTargetKey returns "none" for IDs not listed here.
		/// </summary>
		private static readonly Dictionary<RationaleId, string> TargetMapping = new Dictionary<RationaleId, string>
		{
			{
				RationaleId.REM_DSL_ADULT,
				"dsladult"
			},
			{
				RationaleId.REM_DSL_CHILD,
				"dslchild"
			},
			{
				RationaleId.REM_NAL_NL1,
				"nal-nl1"
			},
			{
				RationaleId.REM_NAL_NL2,
				"nal-nl2"
			},
			{
				RationaleId.SREM_CAM_REST,
				"camrest"
			},
			{
				RationaleId.SREM_CAM_EQ,
				"cameq"
			},
			{
				RationaleId.None,
				"none"
			}
		};

		/// <summary>
		/// Stimulus ID to stimulus key. All values are distinct, which keeps the reverse lookup in
		/// ToStimulus unambiguous. ToStimulusKey returns an empty string for IDs not listed.
		/// </summary>
		private static readonly Dictionary<StimulusId, string> StimulusMapping = new Dictionary<StimulusId, string>
		{
			{
				StimulusId.Carrots,
				"speech-wbcarrots"
			},
			{
				StimulusId.EAR,
				"speech-wbear"
			},
			{
				StimulusId.ISTS,
				"speech-ists"
			},
			{
				StimulusId.French,
				"speech-fr"
			},
			{
				StimulusId.German,
				"speech-de"
			},
			{
				StimulusId.Spanish,
				"speech-es"
			},
			{
				StimulusId.Portuguese,
				"speech-ptbr"
			},
			{
				StimulusId.SimplifiedMandarin,
				"speech-cmn"
			},
			{
				StimulusId.TraditionalCantonese,
				"speech-yue"
			},
			{
				StimulusId.Korean,
				"speech-ko"
			},
			{
				StimulusId.MPO,
				"mpo"
			},
			{
				StimulusId.KairaCarrots,
				"speech-carrots"
			},
			{
				StimulusId.KairaEAR,
				"speech-ear"
			}
		};

		/// <summary>
		/// Level ID to level key. The test-box and on-ear entries share no value, so ToLevel can
		/// turn a key back into exactly one ID.
		/// </summary>
		private static readonly Dictionary<LevelId, string> LevelsMapping = new Dictionary<LevelId, string>
		{
			{
				LevelId.SREM_SoftOSPL,
				"soft50"
			},
			{
				LevelId.SREM_SoftOSPL60,
				"soft55"
			},
			{
				LevelId.SREM_AverageOSPL,
				"avg60"
			},
			{
				LevelId.SREM_AverageOSPL65,
				"avg65"
			},
			{
				LevelId.SREM_AverageOSPL70,
				"avg70"
			},
			{
				LevelId.SREM_LoudOSPL,
				"loud75"
			},
			{
				LevelId.SREM_LoudOSPL80,
				"loud80"
			},
			{
				LevelId.SREM_MPO85,
				"85"
			},
			{
				LevelId.SREM_MPO90,
				"90"
			},
			{
				LevelId.REM_Soft,
				"50"
			},
			{
				LevelId.REM_Soft55,
				"55"
			},
			{
				LevelId.REM_Average,
				"60"
			},
			{
				LevelId.REM_Average65,
				"65"
			},
			{
				LevelId.REM_Average70,
				"70"
			},
			{
				LevelId.REM_Loud,
				"75"
			},
			{
				LevelId.REM_Loud80,
				"80"
			}
		};

		/// <summary>
		/// Test slot per test-box level. Two pairs share a slot: both soft levels use 1 and both
		/// MPO levels use 4. Levels missing here, including every on-ear level, give -1 from
		/// ToTestNumber and an empty string from ToTestNumberKey.
		/// </summary>
		private static readonly Dictionary<LevelId, int> LevelTestNumberMapping = new Dictionary<LevelId, int>
		{
			{
				LevelId.SREM_SoftOSPL,
				1
			},
			{
				LevelId.SREM_SoftOSPL60,
				1
			},
			{
				LevelId.SREM_AverageOSPL65,
				2
			},
			{
				LevelId.SREM_LoudOSPL,
				3
			},
			{
				LevelId.SREM_MPO85,
				4
			},
			{
				LevelId.SREM_MPO90,
				4
			}
		};

		/// <summary>
		/// RECD setup key to earpiece key. It uses the same four keys as RecdTypesMapping, so a
		/// setup key resolves to both an earpiece and a type, or to neither.
		/// </summary>
		private static readonly Dictionary<string, string> RecdEarpiecesMapping = new Dictionary<string, string>
		{
			{
				"BTEOwnMouldUnvented",
				"earmold"
			},
			{
				"BTEFoamPlug",
				"foamtip"
			},
			{
				"ITEFoamPlug",
				"foamtip"
			},
			{
				"ITEOwnMouldUnvented",
				"earmold"
			}
		};

		/// <summary>
		/// RECD setup key to RECD type key. The two ITE setup keys select "ha1recd" and the two BTE
		/// setup keys select "ha2recd".
		/// </summary>
		private static readonly Dictionary<string, string> RecdTypesMapping = new Dictionary<string, string>
		{
			{
				"BTEOwnMouldUnvented",
				"ha2recd"
			},
			{
				"BTEFoamPlug",
				"ha2recd"
			},
			{
				"ITEFoamPlug",
				"ha1recd"
			},
			{
				"ITEOwnMouldUnvented",
				"ha1recd"
			}
		};

		/// <summary>
		/// Vent classification by earpiece style and equivalent vent diameter. Each row matches
		/// diameters above diameterMin and up to and including diameterMax. ToVentingExtended walks
		/// the rows in this order and takes the first match, so the rows of one style must tile the
		/// number line without gaps.
		/// </summary>
		private static readonly (string ventingStyle, double diameterMin, double diameterMax, string verifitVenting)[] ExtendedVentings = new(string, double, double, string)[8]
		{
			("HIPC.Earpiece.Type.Mould", double.MinValue, 0.0, "occluded"),
			("HIPC.Earpiece.Type.Mould", 0.0, 1.55, "custom1mm"),
			("HIPC.Earpiece.Type.Mould", 1.55, 2.55, "custom2mm"),
			("HIPC.Earpiece.Type.Mould", 2.55, 4.5, "custom3point5mm"),
			("HIPC.Earpiece.Type.Mould", 4.5, double.MaxValue, "customopen"),
			("HIPC.Earpiece.Type.Dome", double.MinValue, 2.5, "closeddome"),
			("HIPC.Earpiece.Type.Dome", 2.5, 3.5, "semiopendome"),
			("HIPC.Earpiece.Type.Dome", 3.5, double.MaxValue, "opendome")
		};

		public static Gallavia.Speechmap.Prescription ToPrescription(this SetupConfiguration setupConfiguration, ISelmeMexAccessorReadOnly accessor, ITarget selectedTarget, IMode selectedMode, Phoenix.Sideable<Gallavia.Speechmap.RECD> recd, string deviceModel)
		{
			// The checks run in this order, so an unfilled speech map is reported before a missing
			// setup or mode.
			if (!accessor.IsSpeechmapFilled)
			{
				throw new ArgumentException("Speech map must be filled!");
			}
			if (setupConfiguration == null)
			{
				throw new ArgumentException("Invalid setup configuration");
			}
			if (selectedMode == null)
			{
				throw new ArgumentException("Mode need to be selected first!");
			}
			Gallavia.Speechmap.Assessment.Age agetype = Gallavia.Speechmap.Assessment.Age.Months(setupConfiguration.ClientAgeInMonths);
			// Falls back to the mode's first target. First throws if the list is empty. A null
			// list leaves the target null, which GetTransducer then rejects with an
			// ArgumentException.
			selectedTarget = selectedTarget ?? selectedMode.targets?.First();
			ITransducer transducer = GetTransducer(selectedTarget, setupConfiguration.AudiometryMethod, setupConfiguration.Transducer, setupConfiguration.AudiometryUnit);
			// ABR corrections are optional, and the same curve goes into both sides' audiometry.
			ICurve curve = ((setupConfiguration.AbrCorrections != null) ? ToCurve(setupConfiguration.AbrCorrections) : null);
			// A missing audiogram or curve reaches ToCurve as null, and ToPoints turns it into an
			// empty point list rather than throwing.
			ICurve leftAidedAC = ToCurve(setupConfiguration.ClientAudiogram?.Left.Ac);
			ICurve leftAidedBC = ToCurve(setupConfiguration.ClientAudiogram?.Left.Bc);
			ICurve leftAidedMcl = ToCurve(setupConfiguration.ClientAudiogram?.Left.Ucl);
			Gallavia.Speechmap.Audiometry audiometry_left = new Gallavia.Speechmap.Audiometry(leftAidedAC, leftAidedBC, leftAidedMcl, recd.Left, curve, null, null);
			ICurve rightAidedAC = ToCurve(setupConfiguration.ClientAudiogram?.Right.Ac);
			ICurve rightAidedBC = ToCurve(setupConfiguration.ClientAudiogram?.Right.Bc);
			ICurve rightAidedMcl = ToCurve(setupConfiguration.ClientAudiogram?.Right.Ucl);
			Gallavia.Speechmap.Audiometry audiometry_right = new Gallavia.Speechmap.Audiometry(rightAidedAC, rightAidedBC, rightAidedMcl, recd.Right, curve, null, null);
			ReadOnlyCollection<ISide> sides = accessor.Sides;
			// A side with no instrument style gets a null instrument, and ToVenting then returns a
			// null venting for that side.
			IInstrument leftInstrument = ToInstrument(selectedMode.instruments, setupConfiguration.InstrumentStyle.Left, selectedMode, deviceModel);
			IInstrument rightInstrument = ToInstrument(selectedMode.instruments, setupConfiguration.InstrumentStyle.Right, selectedMode, deviceModel);
			IVenting leftVenting = ToVenting(leftInstrument, selectedMode, setupConfiguration.Earpiece.Left, setupConfiguration.EarpieceType.Left, setupConfiguration.EquivalentVentDiameter?.Left);
			IVenting rightVenting = ToVenting(rightInstrument, selectedMode, setupConfiguration.Earpiece.Right, setupConfiguration.EarpieceType.Right, setupConfiguration.EquivalentVentDiameter?.Right);
			// The binaural option depends on whether both instruments exist, so it has to be
			// resolved after both instruments.
			IBinaural binaural = ToBinaural(selectedTarget?.binaural, leftInstrument, rightInstrument);
			Gallavia.Speechmap.Fitting fitting = new Gallavia.Speechmap.Fitting(transducer, leftInstrument, leftVenting, rightInstrument, rightVenting, binaural);
			ILanguageType language = ToLanguageType(selectedTarget, setupConfiguration.LanguageTonality);
			Gallavia.Speechmap.Assessment assessment = Gallavia.Speechmap.Prescription.Assessment(agetype, audiometry_left, audiometry_right);
			// The accessor's sides are copied into a new list for the prescription.
			return new Gallavia.Speechmap.Prescription(selectedTarget, language, fitting, assessment, sides.ToList());
		}

		public static IVenting ToVenting(IInstrument instrument, IMode mode, string earpiece, string earpieceType, double? equivalentVentDiameter = null)
		{
			if (instrument == null)
			{
				return null;
			}
			// Extended venting is tried first. It needs a vent diameter and an instrument venting
			// with the computed key; otherwise the open or occluding choice of ToVentingBasic
			// applies.
			IVenting extendedVenting = ToVentingExtended(instrument, earpiece, earpieceType, equivalentVentDiameter);
			return extendedVenting ?? ToVentingBasic(instrument, mode);
		}

		public static SupportedVentings ReciveSupportedVentings(SetupConfiguration setupConfiguration, IMode selectedMode, string deviceModel)
		{
			Phoenix.StrictSide? strictSide = null;
			// Only one side is examined: the left when its style is non-null, else the right.
			// Example: a null left style and a set right style means only the right side's
			// earpiece and diameter decide the result.
			if (setupConfiguration != null && setupConfiguration.InstrumentStyle?.Left != null)
			{
				strictSide = Phoenix.StrictSide.Left;
			}
			else if (setupConfiguration != null && setupConfiguration.InstrumentStyle?.Right != null)
			{
				strictSide = Phoenix.StrictSide.Right;
			}
			if (!strictSide.HasValue)
			{
				// None means neither side has an instrument style.
				return SupportedVentings.None;
			}
			Phoenix.StrictSide value = strictSide.Value;
			string style = setupConfiguration.InstrumentStyle.Value(value);
			double? equivalentVentDiameter = setupConfiguration.EquivalentVentDiameter?.Value(value);
			string earpiece = setupConfiguration.Earpiece.Value(value);
			string earpieceType = setupConfiguration.EarpieceType.Value(value);
			// Extended only when an instrument can be resolved and ToVentingExtended finds a
			// venting for the diameter; any other case reports Basic.
			if (!DoesInstrumentSupportExtendedVent(selectedMode, deviceModel, style, earpiece, earpieceType, equivalentVentDiameter))
			{
				return SupportedVentings.Basic;
			}
			return SupportedVentings.Extended;
		}

		private static bool DoesInstrumentSupportExtendedVent(IMode selectedMode, string deviceModel, string style, string earpiece, string earpieceType, double? equivalentVentDiameter)
		{
			// Without a style or a diameter there is nothing to classify, so the caller reports
			// basic venting.
			if (style != null && equivalentVentDiameter.HasValue)
			{
				IInstrument instrument = ToInstrument(selectedMode.instruments, style, selectedMode, deviceModel);
				return instrument != null && ToVentingExtended(instrument, earpiece, earpieceType, equivalentVentDiameter) != null;
			}
			return false;
		}

		private static IBinaural ToBinaural(List<IBinaural> targetBinaural, IInstrument leftInstrument, IInstrument rightInstrument)
		{
			if (targetBinaural == null)
			{
				return null;
			}
			bool bothInstrumentsPresent = leftInstrument != null && rightInstrument != null;
			IBinaural binauralYes = targetBinaural.FirstOrDefault((IBinaural x) => x.key == "yes");
			IBinaural binauralNo = targetBinaural.FirstOrDefault((IBinaural x) => x.key == "no");
			// With either instrument missing, only the "no" option is used. With both present,
			// "yes" is preferred and "no" is the fallback. The result can still be null if the
			// target offers neither key.
			if (!bothInstrumentsPresent)
			{
				return binauralNo;
			}
			return binauralYes ?? binauralNo;
		}

		internal static Gallavia.Speechmap.RECD CreateFittingApplicationRecd(Spectrum recdData, string recdMeasurementSetupKey, IMode speechmapMode)
		{
			// An unknown setup key gives a null earpiece and type, but the data points are still
			// converted. The result matches the Spectrum overload of ToSpeechmapRecd.
			IRECDEarpiece recdEarpiece = ToRecdEarpiece(recdMeasurementSetupKey, speechmapMode.recdearpieces);
			return new Gallavia.Speechmap.RECD(ToRecdType(recdMeasurementSetupKey, speechmapMode.recdtypes), recdEarpiece, recdData.ToPoints());
		}

		/// <summary>
		/// Returns the slot as text, for example "4" for SREM_MPO85, or an empty string for a level
		/// without a slot.
		/// </summary>
		internal static string ToTestNumberKey(this LevelId levelId)
		{
			if (LevelTestNumberMapping.ContainsKey(levelId))
			{
				return LevelTestNumberMapping[levelId].ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Same lookup as ToTestNumberKey, but it returns -1 for levels without a slot.
		/// ToMeasurementOutput stores that value as the Slot.
		/// </summary>
		internal static int ToTestNumber(this LevelId levelId)
		{
			if (LevelTestNumberMapping.ContainsKey(levelId))
			{
				return LevelTestNumberMapping[levelId];
			}
			return -1;
		}

		public static IInstrument ToInstrument(IEnumerable<IInstrument> instruments, string hiStyle, IMode selectedMode, string deviceModel)
		{
			// An empty style means this side has no instrument. The method returns before the mode
			// check, so a null mode is accepted in that case.
			if (string.IsNullOrEmpty(hiStyle))
			{
				return null;
			}
			if (selectedMode == null)
			{
				throw new ArgumentNullException(nameof(selectedMode), "Mode is undefined.");
			}
			// Only the text after the last dot is matched; for example, "A.B.MiniRite" gives
			// "MiniRite". A style without dots is used whole.
			string styleSuffix = GetStyleSuffix(hiStyle);
			string key = "";
			// On-ear mode groups styles into three instrument keys, while test-box mode splits
			// them into more keys.
			if (selectedMode.key == "rem")
			{
				switch (styleSuffix)
				{
				case "BTE675UP":
				case "BTE13SP":
				case "BTE13PP":
				case "MiniBTE":
				case "BTE13M":
				case "MiniBTE312M":
				case "MiniBTEMRc":
					key = "bte";
					break;
				case "MiniRite":
				case "MiniRiteTRc":
				case "MiniRiteRc":
				case "RITE":
				case "MiniRiteT":
				case "MiniRiteTAu5":
					key = "rite";
					break;
				case "ITEFS":
				case "ITEHS":
				case "ITC":
				case "IIC":
				case "CIC":
				case "MIC":
					key = "ite";
					break;
				default:
					// An unknown style throws even when the instruments list turns out to be null.
					throw new InvalidOperationException(FormattableString.Invariant($"{hiStyle} cannot be converted to Verifit instrument"));
				}
			}
			else
			{
				// Any mode key other than the two handled here throws.
				if (!(selectedMode.key == "srem"))
				{
					throw new InvalidOperationException("Mode is unknown");
				}
				// In test-box mode, BTE styles map to "bteha2" for device models "vf1" and "vf2",
				// and to "bteha1" for any other model, including null.
				string bteInstrumentKey = (("vf1".Equals(deviceModel) || "vf2".Equals(deviceModel)) ? "bteha2" : "bteha1");
				switch (styleSuffix)
				{
				case "BTE675UP":
				case "BTE13SP":
				case "BTE13PP":
				case "MiniBTE":
				case "BTE13M":
				case "MiniBTE312M":
				case "MiniBTEMRc":
					key = bteInstrumentKey;
					break;
				case "MiniRite":
				case "MiniRiteTRc":
				case "MiniRiteRc":
				case "RITE":
				case "MiniRiteT":
				case "MiniRiteTAu5":
					key = "rite";
					break;
				case "ITC":
					key = "itc";
					break;
				case "ITEFS":
				case "ITEHS":
					key = "ite";
					break;
				case "IIC":
				case "CIC":
				case "MIC":
					key = "cic";
					break;
				default:
					throw new InvalidOperationException(FormattableString.Invariant($"{hiStyle} cannot be converted to Verifit instrument"));
				}
			}
			// A null list gives a null instrument only after the mode and style have been
			// validated.
			if (instruments == null)
			{
				return null;
			}
			// Null when the mode offers no instrument with the computed key.
			return instruments.FirstOrDefault((IInstrument c) => c.key == key);
		}

		public static ILanguageType ToLanguageType(ITarget target, string tonality)
		{
			string key = ToLanguageTypeKey(tonality);
			// An unrecognised tonality gives an empty key. Whenever no key matches, the target's
			// first language type is used; the result is null only if the target or its list is
			// null.
			ILanguageType firstLanguageType = target?.languagetypes?.FirstOrDefault();
			return target?.languagetypes?.FirstOrDefault((ILanguageType c) => c.key == key) ?? firstLanguageType;
		}

		public static IRECDType ToRecdType(string recdMeasurementSetupKey, IEnumerable<IRECDType> verifitAvailableRecdTypes)
		{
			// A setup key outside the table gives no type. Example: "ITEFoamPlug" selects the
			// entry keyed "ha1recd".
			if (!RecdTypesMapping.ContainsKey(recdMeasurementSetupKey))
			{
				return null;
			}
			string verifitRecdTypeKey = RecdTypesMapping[recdMeasurementSetupKey];
			return verifitAvailableRecdTypes.FirstOrDefault((IRECDType c) => c.key == verifitRecdTypeKey);
		}

		public static IRECDEarpiece ToRecdEarpiece(string recdMeasurementSetupKey, IEnumerable<IRECDEarpiece> verifitAvailableEarpieces)
		{
			// A setup key outside the table gives no earpiece. Example: "ITEFoamPlug" selects the
			// entry keyed "foamtip".
			if (!RecdEarpiecesMapping.ContainsKey(recdMeasurementSetupKey))
			{
				return null;
			}
			string verifitRecdEarpieceKey = RecdEarpiecesMapping[recdMeasurementSetupKey];
			return verifitAvailableEarpieces.FirstOrDefault((IRECDEarpiece c) => c.key == verifitRecdEarpieceKey);
		}

		public static ICurve ToCurve(this Spectrum input)
		{
			// Wraps the filtered points in an AudiogramWide curve; a null or empty spectrum gives
			// an empty curve.
			return new AudiogramWide(input.ToPoints());
		}

		public static List<IPoint> ToPoints(this Spectrum input)
		{
			// A null spectrum, null frequencies or zero frequencies all give an empty list.
			if (input?.Frequencies == null || input.Frequencies.Length == 0)
			{
				return new List<IPoint>();
			}
			List<IPoint> points = new List<IPoint>();
			for (int i = 0; i < input.Frequencies.Length; i++)
			{
				// Rounding lets nearly standard frequencies match: 999.6 becomes 1000 and is kept,
				// while 125 or 1250 have no entry and are dropped. Values is read at the same
				// index, so the two arrays are treated as parallel.
				int roundedFrequency = (int)Math.Round(input.Frequencies[i]);
				if (FrequencyMapping.ContainsKey(roundedFrequency))
				{
					points.Add(CreatePoint(roundedFrequency, input.Values[i]));
				}
			}
			return points;
		}

		public static IPoint CreatePoint(int frequency, double value)
		{
			if (!FrequencyMapping.ContainsKey(frequency))
			{
				throw new ArgumentException("Frequency value is not supported: " + frequency);
			}
			// The dB value is narrowed from double to float.
			return new Point(FrequencyMapping[frequency], (float)value);
		}

		public static ITransducer GetTransducer(ITarget target, string audiometryMethod, string transducer, string unit)
		{
			if (target == null)
			{
				throw new ArgumentException("Target cannot be null");
			}
			// Find reads the transducer list without a null check, so this check must come before
			// any Find call.
			if (target.transducers == null)
			{
				throw new InvalidOperationException("There are no supported transducers");
			}
			ITransducer selectedTransducer = null;
			// Each known method and transducer or unit pair names one key. Unlisted combinations,
			// and keys the target does not offer, leave the selection null.
			if (audiometryMethod == "PureToneAudiometry")
			{
				if (transducer == "Headphones")
				{
					selectedTransducer = target.Find("headphone");
				}
				else if (transducer == "FreeField")
				{
					selectedTransducer = target.Find("ls0");
				}
				else if (transducer == "FreeField45Degree")
				{
					selectedTransducer = target.Find("soundfield");
				}
				else if (transducer == "FreeField90Degree")
				{
					selectedTransducer = target.Find("ls90");
				}
				else if (transducer == "InsertEarphones")
				{
					selectedTransducer = target.Find("insertfoam");
				}
				else if (transducer == "InsertEarphonesOwnMold")
				{
					selectedTransducer = target.Find("insertmold");
				}
			}
			else if (audiometryMethod == "ToneBurstABR")
			{
				if (unit == "DBeHL")
				{
					selectedTransducer = target.Find("abrehl");
				}
				else if (unit == "DBnHL")
				{
					selectedTransducer = target.Find("abrnhl");
				}
			}
			else if (audiometryMethod == "EvroVexAssr" || audiometryMethod == "Other")
			{
				selectedTransducer = target.Find("headphone");
			}
			// Anything still unresolved falls back to the headphone. The method throws only when
			// the target has no headphone entry either. Example: ToneBurstABR with an unlisted
			// unit ends up on "headphone".
			if (selectedTransducer == null)
			{
				selectedTransducer = target.Find("headphone");
				if (selectedTransducer == null)
				{
					throw new InvalidOperationException("There is no supported transducer for selected target.");
				}
			}
			return selectedTransducer;
		}

		public static string ToTargetKey(RationaleId rationaleId)
		{
			// Unmapped IDs get "none", the same key that RationaleId.None maps to.
			if (TargetMapping.ContainsKey(rationaleId))
			{
				return TargetMapping[rationaleId];
			}
			return "none";
		}

		public static string ToLevelKey(this LevelId levelId)
		{
			// Unmapped levels, such as any ID missing from LevelsMapping, give an empty string.
			if (LevelsMapping.ContainsKey(levelId))
			{
				return LevelsMapping[levelId];
			}
			return string.Empty;
		}

		public static string ToStimulusKey(this StimulusId stimulusId)
		{
			// Unmapped stimuli give an empty string.
			if (StimulusMapping.ContainsKey(stimulusId))
			{
				return StimulusMapping[stimulusId];
			}
			return string.Empty;
		}

		public static Rationale[] ToRationales(this IEnumerable<ITarget> targets)
		{
			// A null sequence gives an empty array rather than null; the same holds for ToStimuli
			// and ToLevels.
			Rationale[] convertedRationales = targets?.Select(ToRationale).ToArray();
			if (convertedRationales == null)
			{
				convertedRationales = Array.Empty<Rationale>();
			}
			return convertedRationales;
		}

		public static Stimulus[] ToStimuli(this IEnumerable<IStimulus> stimuli)
		{
			Stimulus[] convertedStimuli = stimuli?.Select(ToStimulus).ToArray();
			if (convertedStimuli == null)
			{
				convertedStimuli = Array.Empty<Stimulus>();
			}
			return convertedStimuli;
		}

		public static Level[] ToLevels(this IEnumerable<ILevel> levels)
		{
			Level[] convertedLevels = levels?.Select(ToLevel).ToArray();
			if (convertedLevels == null)
			{
				convertedLevels = Array.Empty<Level>();
			}
			return convertedLevels;
		}

		public static Level ToLevel(this ILevel level)
		{
			// Reverse lookup by key. A key not in the table gives default(LevelId), but the title
			// is still kept.
			KeyValuePair<LevelId, string>[] matches = LevelsMapping.Where((KeyValuePair<LevelId, string> c) => c.Value == level.key).ToArray();
			return new Level
			{
				Id = ((matches.Length != 0) ? matches[0].Key : default(LevelId)),
				Name = level.title
			};
		}

		public static MeasurementOutput ToMeasurementOutput(this IMeasurementResults measurementResults, Gallavia.Speechmap.Prescription clientData, Phoenix.StrictSide side, LevelId inputLevel)
		{
			// Any side other than Left reads the right-hand data, for both audiometry and spectra.
			Gallavia.Speechmap.Audiometry audiometry = ((side != Phoenix.StrictSide.Left) ? clientData?.assessment.RightAudiometry : clientData?.assessment?.LeftAudiometry);
			Spectrum spectrum = ((side != Phoenix.StrictSide.Left) ? measurementResults.right_ltass?.ToSpectrum() : measurementResults.left_ltass?.ToSpectrum());
			Spectrum spectrum2 = ((side != Phoenix.StrictSide.Left) ? measurementResults.right_percentile30?.ToSpectrum() : measurementResults.left_percentile30?.ToSpectrum());
			Spectrum spectrum3 = ((side != Phoenix.StrictSide.Left) ? measurementResults.right_percentile99?.ToSpectrum() : measurementResults.left_percentile99?.ToSpectrum());
			// If none of the three spectra has values, this side has no measurement and the method
			// returns null.
			if (!(spectrum?.Values?.Length > 0 || spectrum2?.Values?.Length > 0 || spectrum3?.Values?.Length > 0))
			{
				return null;
			}
			// Slot comes from ToTestNumber, so on-ear levels and unmapped levels store -1. The
			// audiometry fields stay null when clientData is null or lacks that side.
			MeasurementOutput measurementOutput = new MeasurementOutput
			{
				InputLevel = inputLevel,
				Side = side,
				Slot = ToTestNumber(inputLevel),
				Percentile30 = spectrum2,
				Percentile99 = spectrum3,
				Ltass = spectrum,
				Target = ((side != Phoenix.StrictSide.Left) ? measurementResults.right_targets?.ToSpectrum() : measurementResults.left_targets?.ToSpectrum()),
				Ucl = audiometry?.ucl?.ToSpectrum(),
				Ac = audiometry?.hl?.ToSpectrum(),
				SplThreshold = audiometry?.splthreshold?.ToSpectrum(),
				SplUcl = audiometry?.splucl?.ToSpectrum()
			};
			// The SII values are set after the initializer, again chosen by side.
			measurementOutput.AidedSii = ((side == Phoenix.StrictSide.Left) ? measurementResults.left_aidedsii : measurementResults.right_aidedsii);
			measurementOutput.UnaidedSii = ((side == Phoenix.StrictSide.Left) ? measurementResults.left_unaidedsii : measurementResults.right_unaidedsii);
			return measurementOutput;
		}

		public static MeasurementOutput[] ToMeasurementOutput(this IMeasurementResults measurementResults, Gallavia.Speechmap.Prescription clientData, Phoenix.StrictSide[] sides, LevelId inputLevel)
		{
			List<MeasurementOutput> outputs = new List<MeasurementOutput>();
			foreach (Phoenix.StrictSide strictSide in sides)
			{
				outputs.Add(measurementResults.ToMeasurementOutput(clientData, strictSide, inputLevel));
			}
			// Sides without data produce nulls, which are removed here, so the array can be
			// shorter than sides or empty.
			outputs.RemoveAll((MeasurementOutput p) => p == null);
			return outputs.ToArray();
		}

		public static ISide[] GetSide(this IEnumerable<ISide> sides, Side side)
		{
			// A side whose key equals the Side name, ignoring case, wins first, so a target that
			// offers a "both" side returns it as a single entry.
			ISide matchingSide = sides.FirstOrDefault((ISide s) => string.Equals(s.key, side.ToString(), StringComparison.OrdinalIgnoreCase));
			if (matchingSide != null)
			{
				return new ISide[1] { matchingSide };
			}
			// Otherwise Both expands into the left and right entries through the StrictSide
			// overload, which throws if either entry is missing.
			if (Side.Both == side)
			{
				return new ISide[2]
				{
					sides.GetSide(Phoenix.StrictSide.Left),
					sides.GetSide(Phoenix.StrictSide.Right)
				};
			}
			// Left or Right with no matching key throws.
			throw new ArgumentException(FormattableString.Invariant($"Method {"GetSide"} was unable to map strict side to verifit sides"));
		}

		public static ISide GetSide(this IEnumerable<ISide> sides, Phoenix.StrictSide strictSide)
		{
			// Keys are compared with the StrictSide name, ignoring case, so "LEFT" and "left" both
			// match Left.
			ISide matchingSide = sides.FirstOrDefault((ISide s) => string.Equals(s.key, strictSide.ToString(), StringComparison.OrdinalIgnoreCase));
			if (matchingSide != null)
			{
				return matchingSide;
			}
			throw new ArgumentException(FormattableString.Invariant($"Method {"GetSide"} was unable to map strict side to verifit sides"));
		}

		public static ISide[] GetSide(this IEnumerable<ISide> sides, Phoenix.StrictSide[] strictSides)
		{
			return sides.GetSide(strictSides.ToSide());
		}

		public static Side ToSide(this ISide side)
		{
			// Returns the Side whose name equals the key, ignoring case, or default(Side) when
			// none does.
			return (from s in new Side[3]
				{
					Side.Left,
					Side.Right,
					Side.Both
				}
				where string.Equals(side.key, s.ToString(), StringComparison.OrdinalIgnoreCase)
				select s).FirstOrDefault();
		}

		public static IMode GetMode(this IEnumerable<IMode> modes, MeasurementMode measurementMode)
		{
			IMode result = null;
			// Each case uses First, which throws when no mode has the key; a null collection gives
			// null instead.
			switch (measurementMode)
			{
			case MeasurementMode.OnEar:
				result = ((modes != null) ? modes.First((IMode m) => m.key == "rem") : null);
				break;
			case MeasurementMode.TestBox:
				result = ((modes != null) ? modes.First((IMode m) => m.key == "srem") : null);
				break;
			default:
				throw new ArgumentException(FormattableString.Invariant($"{measurementMode} is out of range of {"MeasurementMode"}"));
			}
			return result;
		}

		public static MeasurementMode ToMeasurementMode(this IMode mode)
		{
			if (mode.key == "rem")
			{
				return MeasurementMode.OnEar;
			}
			if (mode.key == "srem")
			{
				return MeasurementMode.TestBox;
			}
			// Inverse of GetMode: any mode key other than the two handled throws.
			throw new ArgumentException(FormattableString.Invariant($"{mode.key} is out of range of {"MeasurementMode"}"));
		}

		public static MeasurementOutput ToMeasurementOutput(this Gallavia.Speechmap.Audiometry source, Phoenix.StrictSide side)
		{
			// Only the audiometry fields are filled; level, slot, spectra and SII values stay
			// unset.
			return new MeasurementOutput
			{
				Side = side,
				Ucl = source.ucl?.ToSpectrum(),
				Ac = source.hl?.ToSpectrum(),
				SplThreshold = source.splthreshold?.ToSpectrum(),
				SplUcl = source.splucl?.ToSpectrum()
			};
		}

		public static IMaxTMSPL GetMaxSPL(this IEnumerable<IMaxTMSPL> maxTMSPLs, string maxSPL)
		{
			// Null when no entry has the exact key.
			return maxTMSPLs.FirstOrDefault((IMaxTMSPL m) => m.key == maxSPL);
		}

		public static int[] ToMaxSPLs(this IEnumerable<IMaxTMSPL> maxTMSPLs)
		{
			List<int> list = new List<int>();
			foreach (IMaxTMSPL maxTMSPL in maxTMSPLs)
			{
				// Non-numeric keys are skipped and the rest are sorted ascending. Example: keys
				// "132", "x" and "120" give [120, 132]. Duplicate values are kept.
				if (int.TryParse(maxTMSPL.key, out var result))
				{
					list.Add(result);
				}
			}
			list.Sort();
			return list.ToArray();
		}

		private static string GetStyleSuffix(string hiStyle)
		{
			// Text after the last dot, or the whole string when it has no dot.
			return hiStyle.Split('.').Last();
		}

		private static string ToLanguageTypeKey(string languageTonality)
		{
			// Exact, case-sensitive match. Any other tonality gives an empty key, which makes
			// ToLanguageType use the target's first language type.
			if (languageTonality == "Tonal")
			{
				return "tonal";
			}
			if (languageTonality == "NonTonal")
			{
				return "nontonal";
			}
			return string.Empty;
		}

		private static Rationale ToRationale(ITarget target)
		{
			// Reverse lookup by target key. An unlisted key gives default(RationaleId) with the
			// title kept.
			KeyValuePair<RationaleId, string>[] matches = TargetMapping.Where((KeyValuePair<RationaleId, string> c) => c.Value == target.key).ToArray();
			return new Rationale
			{
				Id = ((matches.Length != 0) ? matches[0].Key : default(RationaleId)),
				Name = target.title
			};
		}

		private static Stimulus ToStimulus(IStimulus stimulus)
		{
			// Reverse lookup by stimulus key. An unlisted key gives default(StimulusId) with the
			// title kept.
			KeyValuePair<StimulusId, string>[] matches = StimulusMapping.Where((KeyValuePair<StimulusId, string> c) => c.Value == stimulus.key).ToArray();
			return new Stimulus
			{
				Id = ((matches.Length != 0) ? matches[0].Key : default(StimulusId)),
				Name = stimulus.title
			};
		}

		private static ITransducer Find(this ITarget target, string id)
		{
			// Null when the target offers no transducer with this key.
			return target.transducers.FirstOrDefault((ITransducer c) => c.key == id);
		}

		internal static Spectrum ToSpectrum(this ICurve curve)
		{
			// Builds parallel frequency and dB arrays in point order. ToPoints performs the
			// opposite conversion and drops frequencies outside FrequencyMapping.
			return new Spectrum
			{
				Frequencies = curve.points.Select((IPoint p) => Convert.ToDouble(p.frequency.hz)).ToArray(),
				Values = curve.points.Select((IPoint p) => Convert.ToDouble(p.dB)).ToArray()
			};
		}

		internal static RECD ToDeviceRecd(this Gallavia.Speechmap.RECD verifitRecd, RECDSource recdSource)
		{
			if (verifitRecd == null)
			{
				return null;
			}
			return new RECD
			{
				Source = recdSource.ToString(),
				RecdType = verifitRecd.recdtype.key,
				Earpiece = verifitRecd.recdearpiece.key,
				Spectrum = verifitRecd.recddata.ToSpectrum()
			};
		}

		internal static Gallavia.Speechmap.RECD ToSpeechmapRecd(this RECD deviceRecd, IMode speechmapMode)
		{
			if (deviceRecd == null || speechmapMode == null)
			{
				return null;
			}
			// Type and earpiece are resolved by key against the mode's lists; unmatched keys give
			// null members. Points go through ToPoints.
			return new Gallavia.Speechmap.RECD(speechmapMode.recdtypes.FirstOrDefault((IRECDType x) => x.key == deviceRecd.RecdType), speechmapMode.recdearpieces.FirstOrDefault((IRECDEarpiece x) => x.key == deviceRecd.Earpiece), deviceRecd.Spectrum.ToPoints());
		}

		internal static Gallavia.Speechmap.RECD ToSpeechmapRecd(this Spectrum spectrum, string measurementSetupKey, IMode speechmapMode)
		{
			// Unknown setup keys give a null earpiece and type, while the spectrum is still
			// converted.
			IRECDEarpiece recdEarpiece = ToRecdEarpiece(measurementSetupKey, speechmapMode.recdearpieces);
			return new Gallavia.Speechmap.RECD(ToRecdType(measurementSetupKey, speechmapMode.recdtypes), recdEarpiece, spectrum.ToPoints());
		}

		public static Gallavia.Speechmap.Audiometry GetAudiometrySide(this Assessment assesment, Phoenix.StrictSide side)
		{
			// Any side other than Right gets the left audiometry.
			if (side != Phoenix.StrictSide.Right)
			{
				return assesment.LeftAudiometry;
			}
			return assesment.RightAudiometry;
		}

		public static IRECDEarpiece CreateRecdEarpiece(RECDSource recdSource, string recdMeasurementSetupKey, IEnumerable<IRECDEarpiece> availableCouplings)
		{
			// Only a measured RECD resolves an earpiece through the setup key; every other source
			// gives null.
			if (recdSource == RECDSource.VerifitMeasured)
			{
				return ToRecdEarpiece(recdMeasurementSetupKey, availableCouplings);
			}
			if (recdSource == RECDSource.Standard)
			{
				return null;
			}
			return null;
		}

		private static IVenting ToVentingBasic(IInstrument instrument, IMode mode)
		{
			// Test-box mode prefers the occluding venting and other modes prefer the open one.
			// Each falls back to the other, and the result is null if the instrument offers
			// neither.
			IVenting openVenting = instrument.ventings.FirstOrDefault((IVenting x) => "open".Equals(x.key));
			IVenting occludingVenting = instrument.ventings.FirstOrDefault((IVenting x) => "occluding".Equals(x.key));
			if (mode.key == "srem")
			{
				return occludingVenting ?? openVenting;
			}
			return openVenting ?? occludingVenting;
		}

		private static IVenting ToVentingExtended(IInstrument instrument, string earpiece, string earpieceType, double? equivalentVentDiameter)
		{
			// Extended classification needs a diameter; without one the caller falls back to basic
			// venting.
			if (!equivalentVentDiameter.HasValue)
			{
				return null;
			}
			string ventingKey = "none";
			if (earpiece == "HIPC.Earpiece.PowerDome" || earpiece == "HIPC.Earpiece.PowerPlusDome")
			{
				ventingKey = "doubledome";
			}
			else
			{
				// Any earpiece type that is not a dome, including null, is classified as a mould.
				if (earpieceType != "HIPC.Earpiece.Type.Dome")
				{
					earpieceType = "HIPC.Earpiece.Type.Mould";
				}
				var extendedVentings = ExtendedVentings;
				// First match wins. Examples: mould 2.0 gives custom2mm because 1.55 < 2.0 <=
				// 2.55; mould 0.0 gives occluded; dome 2.5 gives closeddome; dome 3.6 gives
				// opendome. A NaN diameter matches no row, so the key stays "none".
				for (int i = 0; i < extendedVentings.Length; i++)
				{
					var tuple = extendedVentings[i];
					if (earpieceType == tuple.ventingStyle && tuple.diameterMin < equivalentVentDiameter && equivalentVentDiameter <= tuple.diameterMax)
					{
						ventingKey = tuple.verifitVenting;
						break;
					}
				}
			}
			// Null when the instrument has no venting with that key, which makes ToVenting fall
			// back to basic venting.
			return instrument.ventings.FirstOrDefault((IVenting p) => ventingKey.Equals(p.key));
		}

		/// <summary>
		/// Transducer keys that GetTransducer passes as literals to Find.
		/// </summary>
		private static class GallaviaTransducers
		{
			public const string Headphone = "headphone";

			public const string InsertFoam = "insertfoam";

			public const string InsertMold = "insertmold";

			public const string Ls0 = "ls0";

			public const string Ls45 = "soundfield";

			public const string Ls90 = "ls90";

			public const string ABReHl = "abrehl";

			public const string ABRnHl = "abrnhl";
		}

		/// <summary>
		/// Audiometry method values that GetTransducer compares as literals.
		/// </summary>
		private static class PhoenixAudiometryMethods
		{
			public const string PTA = "PureToneAudiometry";

			public const string ABR = "ToneBurstABR";

			public const string Assr = "EvroVexAssr";

			public const string Other = "Other";
		}

		/// <summary>
		/// Audiometry unit values that select the ABR transducer in GetTransducer.
		/// </summary>
		private static class PhoenixAudiometryUnit
		{
			public const string DBeHL = "DBeHL";

			public const string DBnHL = "DBnHL";
		}

		/// <summary>
		/// Transducer values that select pure-tone transducers in GetTransducer; any other value
		/// falls back to the headphone.
		/// </summary>
		private static class PhoenixTransducers
		{
			public const string FreeField = "FreeField";

			public const string FreeField45Degree = "FreeField45Degree";

			public const string FreeField90Degree = "FreeField90Degree";

			public const string Headphones = "Headphones";

			public const string InsertEarphones = "InsertEarphones";

			public const string InsertEarphonesOwnMold = "InsertEarphonesOwnMold";
		}

		private enum RECDCouplerType
		{
			Undefined = 0,
			HA1 = 1,
			HA2 = 2,
			WRECD = 3
		}
	}
}
