/*
 * Parses Noah audiogram XML, given as bytes or as a loaded XDocument, into a copy of a
 * caller-supplied empty audiogram object, and holds the tag and curve names shared with the 502
 * writer. The parse clears every side and reads an optional audible contrast threshold. Then, for
 * each of the two level tags and each of the twelve curve names, it gathers the matching elements,
 * merges their tone points into one audiogram and hands each non-empty result to SaveAudiogram.
 * SaveAudiogram places it in the left, right or both sides' AC, UCL or BC slot and records the AC
 * transducer. Names resolve in the namespace passed by the format-specific caller, except ACT and
 * NCL, which match by local name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Galmeria.Office.DataProvider
{
    public static class NoahAudiogramFormatCommon
    {
        // Supported audiogram curves (audiogramCurve) in NOAH adjusted to `AudiometryData` enum. The element
        // <StimulusSignalOutput> in the METAL file is mapped always to this map in order to store the audiogram
        // data in a format independent of NOAH.
        public const string AcLeftPhoneTransducer = "AirConductorLeft";
        public const string AcRightPhoneTransducer = "AirConductorRight";
        /// <summary>
        /// Binaural names are only read: they fill the slot on both sides. The 502 writer emits
        /// only left and right names.
        /// </summary>
        public const string AcPhoneTransducerBinaural = "AirConductorBinaural";

        public const string AcLeftInsertPhoneTransducer = "InsertPhoneLeft";
        public const string AcRightInsertPhoneTransducer = "InsertPhoneRight";
        public const string AcInsertPhoneTransducerBinaural = "InsertPhoneBinaural";

        public const string BcLeft = "BoneConductorLeft";
        public const string BcRight = "BoneConductorRight";
        public const string BcBinaural = "BoneConductorBinaural";

        public const string FreeFieldLeft = "FreeFieldLeft";
        public const string FreeFieldRight = "FreeFieldRight";
        public const string FreeFieldBinaural = "FreeFieldBinaural";
        // ====
        // Tags
        public const string ComfortLevelTag = "ToneThresholdAudiogram";
        /// <summary>
        /// ToneThresholdAudiogram holds AC and BC curves alike, while this tag holds UCL curves;
        /// the parser loops over both through comfortLevels, and SaveAudiogram switches on them.
        /// </summary>
        public const string UncomfortableLevelTag = "UncomfortableLevel";
        public const string AudMeasurementConditionsTag = "AudMeasurementConditions";
        public const string StimulusSignalTypeTag = "StimulusSignalType";
        public const string StimulusSignalOutputTag = "StimulusSignalOutput";
        public const string TonePointsTag = "TonePoints";
        public const string StimulusFrequencyTag = "StimulusFrequency";
        public const string StimulusLevelTag = "StimulusLevel";
        public const string TonePointStatusTag = "TonePointStatus";
        /// <summary>
        /// The first such element under a curve decides whether the curve is aided: only the exact
        /// text Aided1 or Aided2 counts, so UnAided or any other text does not.
        /// </summary>
        public const string HearingInstrument1ConditionTag = "HearingInstrument_1_Condition";
        /// <summary>
        /// When a TonePoints element contains AdditionalMaskingPoint, that element's level and
        /// status replace the tone point's own StimulusLevel and TonePointStatus.
        /// </summary>
        public const string AdditionalMaskingPointTag = "AdditionalMaskingPoint";
        public const string AdditionalStimulusLevelTag = "AdditionalStimulusLevel";
        public const string AdditionalTonePointStatusTag = "AdditionalMaskingPointStatus";

        /// <summary>
        /// SupplementaryData is looked up in the format namespace, but the ACT and NCL elements
        /// under it are matched by local name only.
        /// </summary>
        public const string SupplementaryDataTag = "SupplementaryData";
        public const string SupplementaryDataInformationTag = "Information";
        public const string ActTag = "ACT";
        public const string NclTag = "NCL";

        public const string HearingInstrumentConditionUnAided = "UnAided";

        public const string HearingInstrumentConditionAided1 = "Aided1";

        public const string HearingInstrumentConditionAided2 = "Aided2";

        /// <summary>
        /// When the audiogram data's ModuleId equals this value, SaveAudiogram sets AC transducers
        /// to InteracousticEclipseAssr instead of deriving them from the curve name.
        /// </summary>
        private const int InteracousticEclipseModuleId = 1441810;

        /// <summary>
        /// Order decides overwrites, because each later curve that maps to a filled slot replaces
        /// it. For example, with both FreeFieldLeft and AirConductorLeft threshold curves present,
        /// Left.AC ends as the AirConductorLeft curve and Left.ACTransducer as Headphones. Binaural
        /// names come first in each group, so a side-specific curve overrides a binaural one.
        /// </summary>
        private static readonly List<string> audiogramCurves =
        [
            FreeFieldBinaural,
            FreeFieldLeft,
            FreeFieldRight,
            AcInsertPhoneTransducerBinaural,
            AcLeftInsertPhoneTransducer,
            AcRightInsertPhoneTransducer,
            AcPhoneTransducerBinaural,
            AcLeftPhoneTransducer,
            AcRightPhoneTransducer,
            BcBinaural,
            BcLeft,
            BcRight
        ];

        /// <summary>
        /// All threshold curves are processed before any UCL curve.
        /// </summary>
        private static readonly List<string> comfortLevels =
        [
            ComfortLevelTag,
            UncomfortableLevelTag
        ];

        /// <summary>
        /// The bytes must form a complete XML document, since XDocument.Load throws on malformed
        /// input; a null array fails already in the MemoryStream constructor.
        /// </summary>
        public static IAudiogramData NoahActionToAudiogramData(
            byte[] noahPublicData,
            IAudiogramData audiogramDataEmpty,
            string formatNamespace,
            bool ignoreAidedAudiograms = false)
        {
            // Stream the captured byte[] into a memory stream
            var memStream = new MemoryStream(noahPublicData);

            // Load the XML document
            var xDoc = XDocument.Load(memStream);

            return NoahActionToAudiogramData(xDoc, audiogramDataEmpty, formatNamespace, ignoreAidedAudiograms);
        }

        public static IAudiogramData NoahActionToAudiogramData(
            XDocument xmlAudiogram,
            IAudiogramData audiogramDataEmpty,
            string formatNamespace,
            bool ignoreAidedAudiograms = false)
        {
            // Set the XML Namespace using the captured XML document information
            XName stimulusTag = XName.Get(StimulusSignalOutputTag, formatNamespace);
            XName tonePointsTag = XName.Get(TonePointsTag, formatNamespace);
            XName stimulusFrequencyTag = XName.Get(StimulusFrequencyTag, formatNamespace);
            XName stimulusLevelTag = XName.Get(StimulusLevelTag, formatNamespace);
            XName tonePointStatusTag = XName.Get(TonePointStatusTag, formatNamespace);
            XName additionalTonePointStatusTag = XName.Get(AdditionalTonePointStatusTag, formatNamespace);
            XName additionalMaskingPointTag = XName.Get(AdditionalMaskingPointTag, formatNamespace);
            XName additionalStimulusLevelTag = XName.Get(AdditionalStimulusLevelTag, formatNamespace);
            XName hearingInstrument1ConditionTag = XName.Get(HearingInstrument1ConditionTag, formatNamespace);
            XName supplementaryDataTag = XName.Get(SupplementaryDataTag, formatNamespace);
            // ACT and NCL carry no namespace. Comparing an element's LocalName with them converts
            // the string to a namespace-free XName, so they match whatever namespace the document
            // uses.
            XName actTag = XName.Get(ActTag);
            XName nclTag = XName.Get(NclTag);

            // Create the blank IAudiogramData object
            var audiogramData = audiogramDataEmpty.Clone();
            // Cloning leaves the caller's template untouched; the flag restarts at false so it
            // reports only aided elements skipped by this parse.
            audiogramData.HasIgnoredAidedMeasurementPoints = false;

            // Clean the audiogram data first
            foreach (var side in StrictSide.Sides)
            {
                // Each side starts from fresh Audiograms, so curves carried by the template are
                // dropped and a side with no matching XML stays empty.
                audiogramData.Audiogram[side] = new Audiograms();
            }

            // Start importing the values from the XML
            var supplementaryDataElements = xmlAudiogram.Descendants(supplementaryDataTag);
            // Only the first SupplementaryData, its first ACT descendant and that ACT's first NCL
            // are used; if any of them is missing, the null-conditional chain leaves nclElement
            // null.
            XElement? supplementaryDataElement = supplementaryDataElements?.FirstOrDefault();

            var informaitionElements = supplementaryDataElement?.Descendants().Where(d => d.Name.LocalName == actTag);
            var informationElement = informaitionElements?.FirstOrDefault();

            var nclElements = informationElement?.Descendants().Where(d => d.Name.LocalName == nclTag);
            XElement? nclElement = nclElements?.FirstOrDefault();

            // Parsed with NumberStyles.Any in the invariant culture and rounded to one decimal
            // with midpoints away from zero, e.g. 42.25 becomes 42.3. Missing or unparseable text
            // sets the threshold to null rather than keeping the template's value.
            if (nclElement != null && double.TryParse(nclElement.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var audibleContrastThreshold))
            {
                audiogramData.AudibleContrastThreshold = Math.Round(audibleContrastThreshold, 1, MidpointRounding.AwayFromZero);
            }
            else
            {
                audiogramData.AudibleContrastThreshold = null;
            }

            // Two level tags times twelve curve names give 24 passes, each building its own
            // Audiogram.
            foreach (var comfortLevel in comfortLevels)
            {
                var comfortLevelTag = XName.Get(comfortLevel, formatNamespace);

                foreach (var audiogramCurve in audiogramCurves)
                {
                    var audiogram = new Audiogram();

                    // Selects every level element whose first StimulusSignalOutput descendant
                    // equals the curve name. An element that lacks StimulusSignalOutput makes
                    // FirstOrDefault return null, and reading Value then throws a
                    // NullReferenceException.
                    var selAudiogramElements = xmlAudiogram.Descendants(comfortLevelTag)
                        .Where(e => e.Descendants(stimulusTag).FirstOrDefault().Value == audiogramCurve)
                        .ToList();

                    // Several elements with the same level and curve are merged into this one
                    // audiogram.
                    foreach (var audiogramElement in selAudiogramElements)
                    {
                        // The non-short-circuit & evaluates IsAidedMeasurement even when aided
                        // curves are kept; with ignoreAidedAudiograms false, aided points merge
                        // into the same audiogram as unaided ones.
                        if (IsAidedMeasurement(audiogramElement.Descendants(hearingInstrument1ConditionTag)) & ignoreAidedAudiograms == true)
                        {
                            audiogramData.HasIgnoredAidedMeasurementPoints = true;
                        }
                        else
                        {
                            // Descendants finds TonePoints at any depth under the curve element.
                            var tonePoints = audiogramElement.Descendants(tonePointsTag).ToList();
                            foreach (var tonePoint in tonePoints)
                            {
                                // Element returns null for a missing child, so a tone point
                                // without StimulusFrequency, or without the level and status it
                                // needs, throws a NullReferenceException; numbers parse with the
                                // invariant culture.
                                double curFrequency = Convert.ToDouble(tonePoint.Element(stimulusFrequencyTag).Value, CultureInfo.InvariantCulture);
                                AudiogramStatus curStatusID;
                                double curLevel;
                                var additionalMaskingPointElement = tonePoint.Element(additionalMaskingPointTag);

                                if (additionalMaskingPointElement != null)
                                {
                                    curLevel = Convert.ToDouble(additionalMaskingPointElement.Element(additionalStimulusLevelTag).Value, CultureInfo.InvariantCulture);

                                    curStatusID =
                                        ConvertStatus(
                                            additionalMaskingPointElement.Element(additionalTonePointStatusTag).Value);
                                }
                                else
                                {
                                    curLevel = Convert.ToDouble(tonePoint.Element(stimulusLevelTag).Value, CultureInfo.InvariantCulture);

                                    curStatusID =
                                        ConvertStatus(tonePoint.Element(tonePointStatusTag).Value);
                                }

                                // The first point for a frequency wins, and any later duplicate
                                // from this or a later element of the same curve is dropped. For
                                // example, two elements that both give 1000 Hz keep the level from
                                // the first one in document order.
                                if (!audiogram.Frequencies.Contains(curFrequency))
                                {
                                    audiogram.Insert(curFrequency, curLevel, curStatusID);
                                }
                            }
                        }
                    }

                    // Empty results are not saved, so a curve with no points cannot overwrite a
                    // slot filled by an earlier curve.
                    if (!audiogram.IsEmpty())
                    {
                        SaveAudiogram(comfortLevel, audiogramCurve, audiogram, audiogramData);
                    }
                }
            }

            return audiogramData;
        }

        // Generic methods ---------------------------------------------------
        private static bool IsAidedMeasurement(IEnumerable<XElement> hearingInstrumentCondition)
        {
            // No condition element counts as unaided.
            if (hearingInstrumentCondition == null || !hearingInstrumentCondition.Any())
            {
                return false;
            }

            return (hearingInstrumentCondition.FirstOrDefault().Value.Equals(HearingInstrumentConditionAided1)) ||
                (hearingInstrumentCondition.FirstOrDefault().Value.Equals(HearingInstrumentConditionAided2));
        }

        /// <summary>
        /// Converts the audiometry type string to the TransducerId enum.
        /// </summary>
        /// <param name="curveType">The audiometry type to convert.</param>
        /// <returns>The TransducerId depending on the audiometry type string.</returns>
        private static AudiometryData GetTransducerType(string curveType)
        {
            // Maps each channel family to one transducer regardless of side; bone conductor names
            // and unknown text give Undefined.
            switch (curveType)
            {
                case AcLeftPhoneTransducer:
                case AcRightPhoneTransducer:
                case AcPhoneTransducerBinaural:
                    return AudiometryData.Headphones;

                case FreeFieldBinaural:
                case FreeFieldLeft:
                case FreeFieldRight:
                    return AudiometryData.FreeField;

                case AcRightInsertPhoneTransducer:
                case AcLeftInsertPhoneTransducer:
                case AcInsertPhoneTransducerBinaural:
                    return AudiometryData.InsertEarphones;

                case BcLeft:
                case BcRight:
                case BcBinaural:
                    return AudiometryData.Undefined;

                default:
                    return AudiometryData.Undefined;
            }
        }

        private static void SaveAudiogram(
            string comfortLevel,
            string curveType,
            IAudiogram audiogram,
            IAudiogramData audiogramData)
        {
            // Decided on every call from the module id, so the module constant overrides the
            // curve-derived transducer for every AC-type curve.
            var transducerType =
                (audiogramData.ModuleId == InteracousticEclipseModuleId) ?
                AudiometryData.InteracousticEclipseAssr :
                GetTransducerType(curveType);

            // This switch fills the AC or UCL slot, or the BC slot for bone names, on the left
            // side, the right side or both; the switch after it sets the AC transducer.
            switch (curveType)
            {
                case AcLeftPhoneTransducer:
                case AcLeftInsertPhoneTransducer:
                case FreeFieldLeft:

                    // comfortLevel is always one of the two tags because the only caller passes
                    // comfortLevels entries; any other value would store nothing.
                    switch (comfortLevel)
                    {
                        case ComfortLevelTag:
                            audiogramData.Audiogram[StrictSide.Left].AC = audiogram;
                            break;
                        case UncomfortableLevelTag:
                            audiogramData.Audiogram[StrictSide.Left].UCL = audiogram;
                            break;
                    }

                    break;

                case AcRightInsertPhoneTransducer:
                case AcRightPhoneTransducer:
                case FreeFieldRight:

                    switch (comfortLevel)
                    {
                        case ComfortLevelTag:
                            audiogramData.Audiogram[StrictSide.Right].AC = audiogram;
                            break;
                        case UncomfortableLevelTag:
                            audiogramData.Audiogram[StrictSide.Right].UCL = audiogram;
                            break;
                    }

                    break;

                case FreeFieldBinaural:
                case AcPhoneTransducerBinaural:
                case AcInsertPhoneTransducerBinaural:

                    switch (comfortLevel)
                    {
                        case ComfortLevelTag:
                            audiogramData.Audiogram[StrictSide.Left].AC = audiogram;
                            audiogramData.Audiogram[StrictSide.Right].AC = audiogram;
                            break;
                        case UncomfortableLevelTag:
                            audiogramData.Audiogram[StrictSide.Left].UCL = audiogram;
                            audiogramData.Audiogram[StrictSide.Right].UCL = audiogram;
                            break;
                    }

                    break;

                // Bone conduction ignores comfortLevel, so a UCL element with a bone conductor
                // output also lands in the BC slot, replacing a threshold BC curve saved earlier.
                case BcLeft:
                    audiogramData.Audiogram[StrictSide.Left].BC = audiogram;
                    break;
                case BcRight:
                    audiogramData.Audiogram[StrictSide.Right].BC = audiogram;
                    break;
                case BcBinaural:
                    audiogramData.Audiogram[StrictSide.Left].BC = audiogram;
                    audiogramData.Audiogram[StrictSide.Right].BC = audiogram;
                    break;
                default:
                    // The only caller passes names from audiogramCurves, and each of them is
                    // handled above.
                    throw new ArgumentException("Unknown curve type", nameof(curveType));
            }

            // Runs for threshold and UCL curves alike, so for each side the last AC-type curve
            // saved decides ACTransducer.
            switch (curveType)
            {
                case AcLeftPhoneTransducer:
                case AcLeftInsertPhoneTransducer:
                case FreeFieldLeft:
                    audiogramData.Audiogram[StrictSide.Left].ACTransducer = transducerType;
                    break;

                case AcRightInsertPhoneTransducer:
                case AcRightPhoneTransducer:
                case FreeFieldRight:
                    audiogramData.Audiogram[StrictSide.Right].ACTransducer = transducerType;
                    break;

                case FreeFieldBinaural:
                case AcPhoneTransducerBinaural:
                case AcInsertPhoneTransducerBinaural:
                    audiogramData.Audiogram[StrictSide.Left].ACTransducer = transducerType;
                    audiogramData.Audiogram[StrictSide.Right].ACTransducer = transducerType;
                    break;

                // Bone conduction leaves ACTransducer unchanged.
                case BcLeft:
                case BcRight:
                case BcBinaural:
                    break;
                default:
                    throw new ArgumentException("Unknown curve type", nameof(curveType));
            }
        }

        private static AudiogramStatus ConvertStatus(string format500AudiogramStatus)
        {
            // Enum.TryParse is case-sensitive here and also accepts numeric text, so 3 parses as
            // NoResponse; names not in the enum, such as Normal or User1, become NoStatus.
            if (!Enum.TryParse<AudiogramStatus>(format500AudiogramStatus, out var audiogramStatus))
            {
                audiogramStatus = AudiogramStatus.NoStatus;
            }

            return audiogramStatus;
        }
    }
}
