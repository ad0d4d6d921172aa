/*
 * Serializes an audiogram into the 502 XML layout and stores the hex-converted bytes in a Noah
 * action's PublicData; reading goes back through the shared NoahAudiogramFormatCommon parser with
 * the 502 namespace. AudiogramDataToNoahAction overwrites the action metadata and then calls
 * GenerateXmlDocument. That method appends one curve element per non-empty AC, UCL and BC
 * audiogram on each side, plus an optional supplementary element for the audible contrast
 * threshold. Every element is built by CreateXElement, so all names fall in the 502 namespace. Tag
 * and transducer names come from the common class through a static using, which keeps writer and
 * parser using the same text.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using static Galmeria.Office.DataProvider.NoahAudiogramFormatCommon;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Helper class. to parse the <see cref="INoahAction"/> item PublicData item to an
    /// audiogram object. The actual specification is valid for the style used in Noah 4.6,
    /// while for the previous versions there isn't defined and the <see cref="IAudiogramData"/>
    /// content is stored as 3 blobs.
    /// </summary>
    public static class NoahAudiogramFormat502
    {
        // Global fields ======================================================
        private static XNamespace nameSpaceElement = "http://www.himsa.com/Measurement/Audiogram/502";
        /// <summary>
        /// The root is created in the 502 namespace with a Version attribute set to
        /// audiogramFormatVersion, so every written document starts as HIMSAAudiometricStandard
        /// with Version 502.
        /// </summary>
        private static string rootElementName = "HIMSAAudiometricStandard";
        private static string versionAttributeName = "Version";
        private static string commentsAttributeName = "Comments";
        private static string xmlVersion = "1.0";
        private static string xmlEncoding = "utf-8";
        /// <summary>
        /// Version and Comments attribute values for the Information element inside
        /// SupplementaryData; they are written only when an audible contrast threshold is present.
        /// </summary>
        private static string actInfoVersion = "1";
        private static string actInfoComment = "Audible Contrast Threshold";
        /// <summary>
        /// Written twice: as the action's DataFormatCodeStandard text and as the root Version
        /// attribute.
        /// </summary>
        private const int audiogramFormatVersion = 502;
        /// <summary>
        /// Allowed TonePointStatus texts. A status whose enum name appears here is written by that
        /// name, e.g. NoResponse; any other, such as NoStatus or MaskedNoResponse, falls back to
        /// the first entry, Normal. On reading, ConvertStatus cannot parse Normal as an enum name
        /// and yields NoStatus, so NoStatus survives a round trip while masked statuses come back
        /// as NoStatus.
        /// </summary>
        private static string[] format502TonePointStatuses =
                                new string[]
                                {
                                    "Normal",
                                    "Unknown",
                                    "AlwaysResponse",
                                    "NoResponse",
                                    "NotMeasurable",
                                    "DidNotTest",
                                    "CouldNotTest",
                                    "User1",
                                    "User2",
                                    "User3"
                                };
        /// <summary>
        /// Same text as nameSpaceElement: writing builds names from nameSpaceElement and reading
        /// passes this string to the common parser, so the two must stay equal for written data to
        /// be read back.
        /// </summary>
        private const string Format502NameSpace = "http://www.himsa.com/Measurement/Audiogram/502";

        // Public API =========================================================
        /// <summary>
        /// Converts the <see cref="IAudiogramData"/> into a <see cref="INoahAction"/> with METAL blob item. 
        /// </summary>
        /// <param name="audiogramData">The source audiogram object.</param>
        /// <param name="noahAction">The target <see cref="INoahAction"/> with METAL blob item.</param>
        /// <returns>A <see cref="INoahAction"/> with CAL audiogram.</returns>
        public static INoahAction AudiogramDataToNoahAction(IAudiogramData audiogramData, INoahAction noahAction)
        {
            // The invariant culture makes the code standard the plain digits 502; the metadata
            // below is overwritten from the audiogram or with fixed values, whatever the action
            // held before.
            noahAction.DataFormatCodeStandard = audiogramFormatVersion.ToString(CultureInfo.InvariantCulture);
            noahAction.DataTypeCode = 1;
            noahAction.ModuleId = (ModuleId)audiogramData.ModuleId;
            noahAction.DateCreated = audiogramData.CreationDate;
            noahAction.Removed = "0";
            noahAction.Id = audiogramData.Id;
            noahAction.Description = "New Audiogram";

            // Create the XML document
            XDocument xDoc = GenerateXmlDocument(audiogramData);

            // Transform the XML document into byte[]
            var memStream = new MemoryStream();
            // Serializes the whole document, declaration included, into the stream; ToArray below
            // copies everything written, regardless of the stream position.
            xDoc.Save(memStream);

            byte[] data = memStream.ToArray();

            // PublicData receives the output of Helper.ConvertToHex on these bytes, not the bytes
            // themselves.
            noahAction.PublicData = Helper.ConvertToHex(data);

            return noahAction;
        }

        /// <summary>
        /// Translates the @audiogramData to a structured XML document.
        /// </summary>
        private static XDocument GenerateXmlDocument(IAudiogramData audiogramData)
        {
            // Create the audiogram element
            var rootElement = CreateXElement(
                rootElementName,
                new XAttribute(versionAttributeName, $"{audiogramFormatVersion}"));

            // Create the XML document
            var xDoc = new XDocument(
                new XDeclaration(xmlVersion, xmlEncoding, string.Empty),
                rootElement);

            // Fill the XML document
            if (!audiogramData.IsEmpty())
            {
                // An empty audiogram skips this block, leaving a root that holds at most the
                // supplementary data. For each side, elements are appended in AC, UCL, BC order;
                // the parser finds curves by name, so this order is not needed to read them back.
                foreach (var side in audiogramData.Audiogram.StrictSides)
                {
                    var curAudiograms = audiogramData.Audiogram[side];
                    // The side's AC transducer decides the output name for both the AC and the UCL
                    // curve; BC curves use bone conductor names instead.
                    var transducerType = audiogramData.Audiogram[side].ACTransducer;

                    // AC audiograms
                    if (!curAudiograms.AC.IsEmpty())
                    {
                        var curAudiogram = CreateAudiogramElement(
                            "AC",
                            curAudiograms.AC,
                            transducerType,
                            side,
                            audiogramData.HasIgnoredAidedMeasurementPoints);
                        rootElement.Add(curAudiogram);
                    }

                    // UCL audiograms
                    if (!curAudiograms.UCL.IsEmpty())
                    {
                        var curAudiogram = CreateAudiogramElement(
                            "UCL",
                            curAudiograms.UCL,
                            transducerType,
                            side,
                            audiogramData.HasIgnoredAidedMeasurementPoints);
                        rootElement.Add(curAudiogram);
                    }

                    // BC audiograms
                    if (!curAudiograms.BC.IsEmpty())
                    {
                        var curAudiogram = CreateAudiogramElement(
                            "BC",
                            curAudiograms.BC,
                            transducerType,
                            side,
                            audiogramData.HasIgnoredAidedMeasurementPoints);
                        rootElement.Add(curAudiogram);
                    }
                }
            }

            // Supplementary Data
            if (audiogramData.AudibleContrastThreshold != null)
            {
                // Written whenever the threshold has a value, even if no curve was written.
                var infoElement = CreateSupplementaryDataForActElement(audiogramData.AudibleContrastThreshold.Value);
                rootElement.Add(infoElement);
            }

            return xDoc;
        }

        // Helper Methods =====================================================
        private static XElement CreateAudiogramElement(
            string audiogramType,
            [DisallowNull] IAudiogram audiogram,
            AudiometryData transducerType,
            StrictSide side,
            bool hasIgnoredAidedMeasurementPoints)
        {
            // Create the audiogram element
            var audiogramElement = CreateXElement(
                (audiogramType == "UCL") ? UncomfortableLevelTag :
                    ComfortLevelTag);

            // Add the AudMeasurementConditions element
            var audMeasurementConditions = CreateXElement(AudMeasurementConditionsTag);
            // The element above is UncomfortableLevel only for UCL. AC and BC both become
            // ToneThresholdAudiogram, so a reader tells BC from AC only by the
            // StimulusSignalOutput text added next.
            audiogramElement.Add(audMeasurementConditions);

            // Add the StimuliSignalOutput element
            var stimuliSignalOutputElement = (audiogramType == "BC") ?
                  CreateStimulusOutputTag(side) :
                  CreateStimulusOutputTag(transducerType, side);
            // BC uses the side-only overload, which gives BoneConductorLeft or BoneConductorRight;
            // AC and UCL map the transducer together with the side.
            audMeasurementConditions.Add(stimuliSignalOutputElement);

            // Add the Air Aided Outputs tags
            var airAidedOutputsElement = CreateHearingInstrument1Condition(hasIgnoredAidedMeasurementPoints, side);
            // The condition written is always UnAided, so the parser's aided check never skips
            // curves written here.
            audMeasurementConditions.Add(airAidedOutputsElement);

            // Add the StimulusSignalType element
            var stimuliSignalType = CreateXElement(
                    StimulusSignalTypeTag,
                    "PureTone");
            audMeasurementConditions.Add(stimuliSignalType);

            // Points are read by index from Frequencies and Values up to
            // AudiogramInformation.Count, so both lists need at least that many entries, and
            // AudiogramInformation must be keyed by the whole-number frequency.
            if (audiogram.AudiogramInformation.Any())
            {
                for (var i = 0; i < audiogram.AudiogramInformation.Count; i++)
                {
                    var toneThresholdElement = CreateXElement(TonePointsTag);

                    int curFrequency = (int)audiogram.Frequencies[i];
                    double curValue = audiogram.Values[i];
                    // The frequency is truncated to int for both this lookup and the written text:
                    // 1000.0 looks up key 1000 and is written as 1000, while 750.5 would look up
                    // key 750.
                    AudiogramStatus curStatus = audiogram.AudiogramInformation[curFrequency];
                    var curFrequencyElement =
                        CreateXElement(
                            StimulusFrequencyTag,
                            curFrequency.ToString(CultureInfo.InvariantCulture));

                    var curLevelElement =
                        CreateXElement(
                            StimulusLevelTag,
                            curValue.ToString("N1", CultureInfo.InvariantCulture));

                    var curStatusElement =
                        CreateXElement(
                            TonePointStatusTag,
                            AudiogramStatusToTonePointStatus(curStatus));

                    toneThresholdElement.Add(curFrequencyElement);
                    toneThresholdElement.Add(curLevelElement);
                    toneThresholdElement.Add(curStatusElement);

                    audiogramElement.Add(toneThresholdElement);
                }
            }

            return audiogramElement;
        }

        /// <summary>
        /// Only InsertEarphones, Headphones and FreeField have output names. Every other type,
        /// including InsertEarphonesOwnMould, the ABR types, InteracousticEclipseAssr and
        /// Undefined, is written as Unknown, which matches none of the parser's curve names, so
        /// such a curve is not read back.
        /// </summary>
        private static XElement CreateStimulusOutputTag(AudiometryData transducerType, StrictSide side)
        {
            string transducerTag;
            switch (transducerType)
            {
                case AudiometryData.InsertEarphones:
                    transducerTag = side == StrictSide.Left ?
                        AcLeftInsertPhoneTransducer :
                        AcRightInsertPhoneTransducer;
                    break;

                case AudiometryData.Headphones:
                    transducerTag = side == StrictSide.Left ?
                        AcLeftPhoneTransducer :
                        AcRightPhoneTransducer;
                    break;

                case AudiometryData.FreeField:
                    transducerTag = side == StrictSide.Left ?
                        FreeFieldLeft :
                        FreeFieldRight;
                    break;

                default:
                    transducerTag = "Unknown";
                    break;
            }

            var stimuliSignalOutputElement =
                CreateXElement(StimulusSignalOutputTag, transducerTag);

            return stimuliSignalOutputElement;
        }

        /// <summary>
        /// Bone conduction gets only a side-specific name here; no binaural name is ever written.
        /// </summary>
        private static XElement CreateStimulusOutputTag(StrictSide side)
        {
            string transducerTag = (side == StrictSide.Left) ?
                BcLeft :
                BcRight;

            var stimuliSignalOutputElement =
                CreateXElement(StimulusSignalOutputTag, transducerTag);

            return stimuliSignalOutputElement;
        }

        /// <summary>
        /// Returns the constant UnAided condition, whatever the arguments are.
        /// </summary>
        private static XElement CreateHearingInstrument1Condition(bool hasIgnoredAidedMeasurementPoints, StrictSide side)
        {
            return CreateXElement(
                "HearingInstrument_1_Condition",
                "UnAided");
        }
        /// <summary>
        /// Builds SupplementaryData holding Information (Version 1 and Comments) and an ACT element
        /// wrapping NCL with the value. The parser reads the first NCL under the first ACT,
        /// matching both by local name, so those two names must not change.
        /// </summary>
        private static XElement CreateSupplementaryDataForActElement(double actValue)
        {
            var supplementaryDataElement = CreateXElement(SupplementaryDataTag);

            var infoversionAttrib = new XAttribute(versionAttributeName, actInfoVersion);
            var commentsAttrib = new XAttribute(commentsAttributeName, actInfoComment);
            var infoElement = CreateXElement(SupplementaryDataInformationTag, infoversionAttrib, commentsAttrib);
            // One decimal in the invariant culture, e.g. 40 is written as 40.0.
            var nclElement = CreateXElement(NclTag, actValue.ToString("N1", CultureInfo.InvariantCulture));
            var actElement = CreateXElement(ActTag, nclElement);

            supplementaryDataElement.Add(infoElement);
            supplementaryDataElement.Add(actElement);

            return supplementaryDataElement;
        }

        /// <summary>
        /// Converss <see cref="AudiogramStatus"/> status field into a <see cref="string"/>.
        /// </summary>
        /// <param name="status">The audiogram status.</param>
        /// <returns>The status as <see cref="string"/>.</returns>
        private static string AudiogramStatusToTonePointStatus(AudiogramStatus status)
        {
            // Compares the enum name with the list using ordinal string equality, and returns the
            // first entry when nothing matches. For example, AlwaysResponse gives AlwaysResponse
            // and MaskedNoStatus gives Normal.
            var result = format502TonePointStatuses.FirstOrDefault(x => x == status.ToString()) ??
                format502TonePointStatuses.First();

            return result;
        }

        /// <summary>
        /// Creates a new <see cref="XElement"/>.
        /// </summary>
        /// <param name="tagName">The XElement tag name.</param>
        /// <param name="value">The value for the element.</param>
        /// <returns>The empty XElement with the tag.</returns>
        private static XElement CreateXElement(string tagName, params object[] value)
        {
            // A call with no extra arguments makes params supply an empty array rather than null,
            // so this branch also builds the empty elements; the content can be text, an attribute
            // or a child element.
            if (value != null)
            {
                return new XElement(nameSpaceElement + tagName, value);
            }

            return new XElement(nameSpaceElement + tagName);
        }

        /// <summary>
        /// Converts the <see cref="INoahAction"/> item PublicData field into an <see cref="IAudiogramData"/> object.
        /// </summary>
        /// <param name="noahPublicData">The byte[] array to analyse.</param>
        /// <param name="audiogramDataEmpty">An empty <see cref="IAudiogramData"/> object to use as reference.
        ///     Wihtout this is not possible to create a valid <see cref="IAudiogramData"/> object.</param>
        /// <param name="ignoreAidedAudiograms">True will ignore storing any hearing aids measurement. Otherwise false</param>
        /// <returns>The parsed <see cref="IAudiogramData"/> object.</returns>
        public static IAudiogramData NoahActionToAudiogramData(
            byte[] noahPublicData,
            IAudiogramData audiogramDataEmpty,
            bool ignoreAidedAudiograms = false)
        {
            // Reads with the 502 namespace string, so a document whose elements use another
            // namespace yields no curves and no threshold.
            return NoahAudiogramFormatCommon.NoahActionToAudiogramData(noahPublicData, audiogramDataEmpty, Format502NameSpace, ignoreAidedAudiograms);
        }
    }
}
