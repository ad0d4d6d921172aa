/*
 * Converts audiogram data in both directions between the office-level types and the business-logic
 * types, derives audiometry settings from HCP preferences and the office audiometry tag,
 * serializes objects to and from XML strings, and records the newest fitting software version
 * saved for a session. Each public Convert overload walks the sides of a Sideable, then converts
 * each audiogram, its point tags and each tag through private overloads, copying the value arrays
 * on the way. The only shared state is the two static serializer caches. These are keyed by type
 * and filled on first use, so no setup call is needed before serializing.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.Office;

    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    internal static class Utils
    {
        /// <summary>
        /// Serializers used for writing, one per type. The ConcurrentDictionary lets concurrent
        /// callers share it without locking. Building an XmlSerializer is costly, so each type is
        /// built once and reused.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, XmlSerializer> serializerCache =
            new ConcurrentDictionary<Type, XmlSerializer>();

        /// <summary>
        /// Serializers used for reading, kept apart from the writing cache but filled the same way.
        /// A type used both ways therefore gets two XmlSerializer instances.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, XmlSerializer> deserializerCache =
           new ConcurrentDictionary<Type, XmlSerializer>();

        #region Office to BusinessLogic

        #region Audiogram

        public static Sideable<AudiogramSet> Convert(OfficeAudiogramData officeAudiogramData)
        {
            // Both sides are created up front, so a caller always gets a non-null AudiogramSet on
            // each side, even when the office data is missing or covers only one side.
            var result = new Sideable<AudiogramSet>
                             {
                                 Left = new AudiogramSet(),
                                 Right = new AudiogramSet()
                             };
            // Null office data or a null audiogram yields the two empty sets rather than null. The
            // reverse Convert below instead returns null when either side is missing.
            if (officeAudiogramData?.Audiogram == null)
            {
                return result;
            }

            // Only the sides the office audiogram yields are replaced. A side it does not yield
            // keeps the empty AudiogramSet created above.
            foreach (var side in officeAudiogramData.Audiogram.StrictSides())
            {
                var officeAudiogramSet = officeAudiogramData.Audiogram.Value(side);

                // The AC, BC and UCL audiograms are converted separately. Any one of them that is
                // null in the office data stays null here.
                var measuredAudiogram = new AudiogramSet
                                            {
                                                ACAudiogram = Convert(officeAudiogramSet.ACAudiogram),
                                                BCAudiogram = Convert(officeAudiogramSet.BCAudiogram),
                                                UCLAudiogram = Convert(officeAudiogramSet.UCLAudiogram)
                                            };
                result.Assign(side, measuredAudiogram);
            }

            return result;
        }

        /// <summary>
        /// Builds the audiometry settings for a session. The HCP preference strings set the
        /// defaults, and the office audiometry tag of one side may then override them.
        /// </summary>
        public static Audiometry ConvertAudiometricData(OfficeAudiogramData officeAudiogramData, HcpPreferenceData hcpPreferenceData)
        {
            // Enum.Parse throws if a preference string is null or does not name a member of the
            // target enum. It is case-sensitive here. So preferences must hold the exact member
            // names even when the office data later overrides them.
            var audiometry = new Audiometry
                                 {
                                     AudiometryTransducer = (AudiometryTransducer)Enum.Parse(
                                                                typeof(AudiometryTransducer),
                                                                hcpPreferenceData.AudiometryTransducer),
                                     AudiometryMethod = (AudiometryMethod)Enum.Parse(
                                                            typeof(AudiometryMethod),
                                                            hcpPreferenceData.AudiometryMethod),
                                     AudiometryUnit = (AudiometryUnit)Enum.Parse(
                                                          typeof(AudiometryUnit),
                                                          hcpPreferenceData.MeasurementUnit)
                                 };

            // With no audiogram, or one that yields no sides, the preference-based defaults are
            // returned unchanged.
            if (officeAudiogramData?.Audiogram == null
                || !officeAudiogramData.Audiogram.StrictSides().Any())
            {
                return audiometry;
            }

            // Only the first side whose AC audiogram has frequencies and values decides the
            // override. The other side's AudiometryData is ignored even if it differs.
            var firstSideWithAC = officeAudiogramData.Audiogram.SidesWhere(p => p.ACAudiogram != null && HasData(p.ACAudiogram)).FirstOrDefault();
            var data = officeAudiogramData.Audiogram.Value(firstSideWithAC);
            // Each known tag sets a fixed transducer, method and unit. For example, HdEarphone
            // gives ER2, Manual and UNKNOWN, whatever the preferences said. The HearingLink tags
            // all use the Calculated method.
            switch (data.AudiometryData)
            {
                case OfficeAudiometryData.HdAirConduction:
                    audiometry.AudiometryTransducer = AudiometryTransducer.HDA200;
                    audiometry.AudiometryMethod = AudiometryMethod.Manual;
                    audiometry.AudiometryUnit = AudiometryUnit.UNKNOWN;
                    break;

                case OfficeAudiometryData.HdEarphone:
                    audiometry.AudiometryTransducer = AudiometryTransducer.ER2;
                    audiometry.AudiometryMethod = AudiometryMethod.Manual;
                    audiometry.AudiometryUnit = AudiometryUnit.UNKNOWN;
                    break;

                case OfficeAudiometryData.HdHeadphone:
                    audiometry.AudiometryTransducer = AudiometryTransducer.DD45;
                    audiometry.AudiometryMethod = AudiometryMethod.Manual;
                    audiometry.AudiometryUnit = AudiometryUnit.UNKNOWN;
                    break;

                case OfficeAudiometryData.HdOther:
                    audiometry.AudiometryTransducer = AudiometryTransducer.Other;
                    audiometry.AudiometryMethod = AudiometryMethod.Manual;
                    audiometry.AudiometryUnit = AudiometryUnit.UNKNOWN;
                    break;
                case OfficeAudiometryData.HearingLinkHaHL:
                    audiometry.AudiometryUnit = AudiometryUnit.HAHL;
                    audiometry.AudiometryMethod = AudiometryMethod.Calculated;
                    audiometry.AudiometryTransducer = AudiometryTransducer.HDA200;
                    break;

                case OfficeAudiometryData.HearingLinkHTL:
                    audiometry.AudiometryUnit = AudiometryUnit.HTL;
                    audiometry.AudiometryTransducer = AudiometryTransducer.DD45;
                    audiometry.AudiometryMethod = AudiometryMethod.Calculated;
                    break;

                case OfficeAudiometryData.HearingLinkPerceptualHear:
                    audiometry.AudiometryUnit = AudiometryUnit.HAHL;
                    audiometry.AudiometryTransducer = AudiometryTransducer.DD45;
                    audiometry.AudiometryMethod = AudiometryMethod.Calculated;
                    break;

                case OfficeAudiometryData.HearingLinkHiddenTreshold:
                    audiometry.AudiometryUnit = AudiometryUnit.HTL;
                    audiometry.AudiometryTransducer = AudiometryTransducer.HDA200;
                    audiometry.AudiometryMethod = AudiometryMethod.Calculated;
                    break;

                case OfficeAudiometryData.HearingLinkHaHLThirdOcatve:
                    audiometry.AudiometryUnit = AudiometryUnit.HTL;
                    audiometry.AudiometryTransducer = AudiometryTransducer.ER2;
                    audiometry.AudiometryMethod = AudiometryMethod.Calculated;
                    break;

                case OfficeAudiometryData.HearingLinkHTLThirdOcatve:
                    audiometry.AudiometryUnit = AudiometryUnit.HAHL;
                    audiometry.AudiometryTransducer = AudiometryTransducer.ER2;
                    audiometry.AudiometryMethod = AudiometryMethod.Calculated;
                    break;

                // An unlisted tag only sets the method to Unknown. The transducer and unit keep
                // the values parsed from the preferences.
                default:
                    audiometry.AudiometryMethod = AudiometryMethod.Unknown;
                    break;
            }

            return audiometry;
        }

        internal static bool HasData(OfficeAudiogram audiogram)
        {
            // With the null-conditional operators, a null array compares as null > 0, which is
            // false. So the result is true only when both arrays are non-null and non-empty. Their
            // lengths are not compared with each other.
            return audiogram.Frequencies?.Length > 0 && audiogram.Values?.Length > 0;
        }

        /// <summary>
        /// The values and frequencies arrays are copied through Copy, so the business-logic
        /// audiogram does not share those arrays with the office object.
        /// </summary>
        private static Audiogram Convert(OfficeAudiogram officeAudiogram)
        {
            if (officeAudiogram == null)
            {
                return null;
            }
            return new Audiogram
                       {
                           Values = Copy(officeAudiogram.Values),
                           Frequencies = Copy(officeAudiogram.Frequencies),
                           MeasurementPointTags = Convert(officeAudiogram.MeasurementPointTags)
                       };
        }

        /// <summary>
        /// The output array keeps the input's order and length. Each entry's frequency is carried
        /// over and its tag is mapped one by one.
        /// </summary>
        private static MeasurementPointTag[] Convert(IReadOnlyList<OfficeMeasurementPointTag> officeValues)
        {
            if (officeValues == null)
            {
                return null;
            }
            var result = new MeasurementPointTag[officeValues.Count];
            for (int i = 0; i < result.Length; i++)
            {
                var value = officeValues[i];
                result[i] = new MeasurementPointTag
                                {
                                    Frequency = value.Frequency,
                                    MeasurementTag = Convert(value.MeasurementTag)
                                };
            }

            return result;
        }

        /// <summary>
        /// Lab3 and Lab4 map to HattingAir and HattingBone; the reverse converter below must keep
        /// the same pairing for round trips. The office's point statuses map to a threshold (HTL), or to NoResponse where the
        /// point holds no threshold. An unmapped tag throws rather than being dropped.
        /// </summary>
        private static AudiogramMeasurementTag Convert(OfficeAudiogramMeasurementTag officeAudiogramTag)
        {
            // Several office statuses collapse into one business-logic tag, so a round trip loses
            // detail. For example, Masked becomes HTL and then returns to the office as HTL.
            // MaskedNoResponse becomes NoResponse and returns as NoResponse.
            switch (officeAudiogramTag)
            {
                case OfficeAudiogramMeasurementTag.NoStatus:
                case OfficeAudiogramMeasurementTag.Masked:
                case OfficeAudiogramMeasurementTag.AlwaysResponse:
                case OfficeAudiogramMeasurementTag.Unknown:
                    return AudiogramMeasurementTag.HTL;
                case OfficeAudiogramMeasurementTag.MaskedNoResponse:
                case OfficeAudiogramMeasurementTag.NotMeasurable:
                case OfficeAudiogramMeasurementTag.MaskedUnmeasurable:
                case OfficeAudiogramMeasurementTag.CouldNotTest:
                case OfficeAudiogramMeasurementTag.DidNotTest:
                    return AudiogramMeasurementTag.NoResponse;
                case OfficeAudiogramMeasurementTag.Discomfort:
                    return AudiogramMeasurementTag.Discomfort;
                case OfficeAudiogramMeasurementTag.HADL:
                    return AudiogramMeasurementTag.HADL;
                case OfficeAudiogramMeasurementTag.HAHL:
                    return AudiogramMeasurementTag.HAHL;
                case OfficeAudiogramMeasurementTag.HathResult:
                    return AudiogramMeasurementTag.HathResult;
                case OfficeAudiogramMeasurementTag.HathThreshold:
                    return AudiogramMeasurementTag.HathThreshold;
                case OfficeAudiogramMeasurementTag.HATL:
                    return AudiogramMeasurementTag.HATL;
                case OfficeAudiogramMeasurementTag.HTL:
                    return AudiogramMeasurementTag.HTL;
                case OfficeAudiogramMeasurementTag.Lab3:
                    return AudiogramMeasurementTag.HattingAir;
                case OfficeAudiogramMeasurementTag.Lab4:
                    return AudiogramMeasurementTag.HattingBone;
                case OfficeAudiogramMeasurementTag.MCL:
                    return AudiogramMeasurementTag.MCL;
                case OfficeAudiogramMeasurementTag.NoResponse:
                    return AudiogramMeasurementTag.NoResponse;
                default:
                    throw new ArgumentOutOfRangeException("officeAudiogramTag");
            }
        }

        #endregion

        #endregion

        #region Business Logic to Office

        /// <summary>
        /// Unlike the office-to-business-logic direction, a missing side returns null rather than
        /// an empty set. So both sides must be present for any office data to be produced.
        /// </summary>
        public static OfficeAudiogramData Convert(Sideable<AudiogramSet> blAudiogramData)
        {
            if (blAudiogramData?.Left == null
                || blAudiogramData.Right == null)
            {
                return null;
            }

            // The office Sideable starts empty and is filled only for the sides the business-logic
            // data yields.
            var officeData = new OfficeAudiogramData {Audiogram = new Sideable<OfficeAudiogramSet>()};
            foreach (var side in blAudiogramData.StrictSides())
            {
                var audiogramSet = new OfficeAudiogramSet
                                       {
                                           ACAudiogram = Convert(blAudiogramData.Value(side).ACAudiogram),
                                           BCAudiogram = Convert(blAudiogramData.Value(side).BCAudiogram),
                                           UCLAudiogram = Convert(blAudiogramData.Value(side).UCLAudiogram)
                                       };
                officeData.Audiogram.Assign(side, audiogramSet);
            }

            return officeData;
        }

        /// <summary>
        /// This mirrors the office-to-business-logic audiogram conversion. A null audiogram stays
        /// null, and the arrays are copied, not shared.
        /// </summary>
        private static OfficeAudiogram Convert(Audiogram blAudiogram)
        {
            if (blAudiogram == null)
            {
                return null;
            }
            return new OfficeAudiogram
                       {
                           Values = Copy(blAudiogram.Values),
                           Frequencies = Copy(blAudiogram.Frequencies),
                           MeasurementPointTags = Convert(blAudiogram.MeasurementPointTags)
                       };
        }

        /// <summary>
        /// The output keeps the length and order of the input, and the frequency is copied as is. A
        /// null array stays null, so a missing tag list does not become an empty one.
        /// </summary>
        private static OfficeMeasurementPointTag[] Convert(MeasurementPointTag[] blValues)
        {
            if (blValues == null)
            {
                return null;
            }
            var result = new OfficeMeasurementPointTag[blValues.Length];
            for (int i = 0; i < result.Length; i++)
            {
                var value = blValues[i];
                result[i] = new OfficeMeasurementPointTag
                                {
                                    Frequency = value.Frequency,
                                    MeasurementTag = Convert(value.MeasurementTag)
                                };
            }
            return result;
        }

        /// <summary>
        /// Every business-logic tag listed here maps to exactly one office tag. HattingAir and
        /// HattingBone map to Lab3 and Lab4, matching the office-to-business-logic converter.
        /// </summary>
        private static OfficeAudiogramMeasurementTag Convert(AudiogramMeasurementTag blAudiogramTag)
        {
            switch (blAudiogramTag)
            {
                case AudiogramMeasurementTag.Discomfort:
                    return OfficeAudiogramMeasurementTag.Discomfort;
                case AudiogramMeasurementTag.HADL:
                    return OfficeAudiogramMeasurementTag.HADL;
                case AudiogramMeasurementTag.HAHL:
                    return OfficeAudiogramMeasurementTag.HAHL;
                case AudiogramMeasurementTag.HathResult:
                    return OfficeAudiogramMeasurementTag.HathResult;
                case AudiogramMeasurementTag.HathThreshold:
                    return OfficeAudiogramMeasurementTag.HathThreshold;
                case AudiogramMeasurementTag.HATL:
                    return OfficeAudiogramMeasurementTag.HATL;
                case AudiogramMeasurementTag.HTL:
                    return OfficeAudiogramMeasurementTag.HTL;
                case AudiogramMeasurementTag.HattingAir:
                    return OfficeAudiogramMeasurementTag.Lab3;
                case AudiogramMeasurementTag.HattingBone:
                    return OfficeAudiogramMeasurementTag.Lab4;
                case AudiogramMeasurementTag.MCL:
                    return OfficeAudiogramMeasurementTag.MCL;
                case AudiogramMeasurementTag.NoResponse:
                    return OfficeAudiogramMeasurementTag.NoResponse;
                // Any business-logic tag not listed throws, with the offending value in both the
                // exception and its message, instead of being silently dropped.
                default:
                    throw new ArgumentOutOfRangeException(
                        "blAudiogramTag",
                        blAudiogramTag,
                        $"Argument {nameof(blAudiogramTag)} has out of range value {blAudiogramTag}");
            }
        }

        /// <summary>
        /// Null stays null. Otherwise a new array of the same length gets every element, and since
        /// doubles are value types the copy shares nothing with the source.
        /// </summary>
        private static double[] Copy(double[] values)
        {
            if (values == null)
            {
                return null;
            }

            double[] result = new double[values.Length];
            values.CopyTo(result, 0);

            return result;
        }

        #endregion

        #region Office XML Serialize

        /// <summary>
        /// Writes the value into a StringBuilder with no XML declaration, so the result is a bare
        /// element string.
        /// </summary>
        internal static string SerializeToXmlString<T>(T value, ILoggable logger = null)
        {
            var serializedValue = new StringBuilder();

            var settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true
            };

            // The writer is disposed at the end of this using block, before the builder is read.
            // That flushes any buffered output into it, and reading earlier could return
            // incomplete XML.
            using (var writer = XmlWriter.Create(serializedValue, settings))
            {
                var serializer = UpdateSerializerCache(typeof(T));

                // The empty prefix with the empty namespace stops the serializer from adding its
                // default namespace declarations to the root. The x prefix is bound to the XML
                // Schema instance namespace for any xsi attributes it writes.
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

                //do not output incorrect namespaces in serialized XML
                ns.Add("", "");
                ns.Add("x", "http://www.w3.org/2001/XMLSchema-instance");

                try
                {
                    // XmlSerializer reports failures as InvalidOperationException. Only that type
                    // is caught and logged when a logger is given, and any other exception reaches
                    // the caller.
                    serializer.Serialize(writer, value, ns);
                }
                catch (InvalidOperationException inOpEx)
                {
                    string msg = string.Format(
                        CultureInfo.InvariantCulture,
                        "Persister.SerializeToXmlString: Serialize() failed. Parameter {0}",
                        value.GetType());
                    if (logger != null)
                    {
                        logger.Log().Error(msg, inOpEx);
                    }
                }
            }

            // After a caught failure this returns whatever the writer had emitted, which may be
            // empty or a fragment, not an exception or null.
            return serializedValue.ToString();
        }

        /// <summary>
        /// Null, empty or whitespace-only input returns default(T) without touching the serializer.
        /// For a reference type that is null.
        /// </summary>
        internal static T DeserializeFromXmlString<T>(string serializedObject, ILoggable logger = null)
        {
            if (string.IsNullOrWhiteSpace(serializedObject))
            {
                return default(T);
            }

            try
            {
                using (StringReader stringReader = new StringReader(serializedObject))
                {
                    using (XmlReader reader = XmlReader.Create(stringReader))
                    {
                        // The cast to T matches the serializer's own type, because the cache is
                        // keyed by typeof(T).
                        return (T)UpdateDeserializerCache(typeof(T)).Deserialize(reader);
                    }
                }
            }
            catch (InvalidOperationException inOpEx)
            {
                // The whole XML source goes into the log message, so its size follows the input.
                string msg = string.Format(
                    CultureInfo.InvariantCulture,
                    "Persister.DeserializeFromXmlString: Deserialize() failed. XML source: {0}",
                    serializedObject);
                if (logger != null)
                {
                    logger.Log().Error(msg, inOpEx);
                }
            }

            // Reached only after a caught InvalidOperationException, so a parse failure looks to
            // the caller the same as empty input.
            return default(T);
        }

        private static XmlSerializer UpdateDeserializerCache(Type type)
        {
            // GetOrAdd may run the factory more than once when threads race on a new type, but
            // only one serializer is stored and returned to all of them.
            XmlSerializer xmlSerializer = deserializerCache.GetOrAdd(
                type,
                key => new XmlSerializer(key));
            return xmlSerializer;
        }

        private static XmlSerializer UpdateSerializerCache(Type type)
        {
            XmlSerializer xmlSerializer = serializerCache.GetOrAdd(
                type,
                key => new XmlSerializer(key));
            return xmlSerializer;
        }

        /// <summary>
        /// Process and save the version of the Fitting software exported for
        /// the given session. Saving version information is needed to determine
        /// whether it is safe to roll back software versions, where a newer
        /// software version may have exported user data to an unknown format.
        /// </summary>
        /// <param name="sessionData">
        /// The session being exported.
        /// </param>
        /// <param name="version">
        /// The Fitting software version.
        /// </param>
        internal static void UpdatePersistedFittingSoftwareVersion(this SessionData sessionData, SoftwareVersion version)
        {
            // A null session or version leaves the session unchanged.
            if (sessionData == null || version == null)
                return;

            // Store the version in the session if we haven't already.
            if (sessionData.PersistedFittingSoftwareVersion == null)
            {
                // On first save both sides are set from the same version, and each side is given
                // its own Copy() result.
                sessionData.PersistedFittingSoftwareVersion = new Sideable<SoftwareVersion>();

                // Assume both sides get the same version.
                sessionData.PersistedFittingSoftwareVersion.Assign(StrictSide.Left, version.Copy());
                sessionData.PersistedFittingSoftwareVersion.Assign(StrictSide.Right, version.Copy());
                // Returning here skips the comparison loop, which would compare the version with
                // itself and change nothing.
                return;
            }

            // If the saved version is newer, leave it alone.
            // Otherwise, update it.
            foreach (var side in sessionData.PersistedFittingSoftwareVersion.StrictSides())
            {
                // Only major, minor and patch are compared through System.Version. The Version
                // constructor throws ArgumentOutOfRangeException if any of them is negative.
                var savedVersion = new Version(
                    sessionData.PersistedFittingSoftwareVersion.Value(side).MajorVersion,
                    sessionData.PersistedFittingSoftwareVersion.Value(side).MinorVersion,
                    sessionData.PersistedFittingSoftwareVersion.Value(side).PatchVersion);
                var newVersion = new Version(version.MajorVersion, version.MinorVersion, version.PatchVersion);

                // Each side is updated on its own, and only for a strictly newer version. For
                // example, with a saved left of 3.0.0 and right of 2.0.0, a new 2.5.0 replaces
                // only the right side, and an equal version replaces nothing.
                if (newVersion.CompareTo(savedVersion) > 0)
                {
                    sessionData.PersistedFittingSoftwareVersion.Assign(side, version.Copy());
                }
            }
        }

        #endregion
    }
}
