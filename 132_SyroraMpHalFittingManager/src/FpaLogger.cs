/*
 * Builds a small XML log of the input and output correction effects chosen for a session and hands
 * it to a logger sensor. LogFpaEffects writes a root element holding the time, the session id and
 * up to four effects into one StringBuilder. The state and formula helpers each pick one matching
 * effect and write its fields through SerializeObject, which uses BeginTag and EndTag. Every value
 * goes through XmlSerializer and is spliced in without its XML declaration, with nesting shown by
 * leading spaces. An exception on the way is caught and replaced by a short failure message inside
 * the same root element.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.LoggingInterface;

/// <summary>
/// Contains functionality for information logging of the FPA's modified by the user.
/// </summary>
namespace Syrora.MpHal.FittingManager
{
    internal static class FpaLogger
    {
        private const string LoggingTag = "InputOutputCorrectionEffects";
        private const string FpaSensorName = "FPALogging";

        /// <summary>
        /// A null selection list, a duplicate matching selection or a serialization failure all end
        /// in the catch block, which logs a failure text instead of the effects.
        /// </summary>
        public static void LogFpaEffects(
            ILogger logger,
            string sessionId,
            IEnumerable<EffectSelection> effectSelections)
        {
            try
            {
                var logTxt = new StringBuilder();
                // Grouping by name lets each helper fetch its effect directly; a name with no
                // selections yields an empty group rather than an error.
                var effectsLookup = effectSelections.ToLookup(effect => effect.EffectName);

                BeginTag(logTxt, LoggingTag);
                // Local time, formatted with the invariant culture so the text does not depend on
                // machine settings, with milliseconds after a comma.
                SerializeObject(logTxt, "Time", 1, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff", CultureInfo.InvariantCulture));
                SerializeObject(logTxt, "SessionId", 1, sessionId);
                LogFpaStateEffect(logTxt, "User", "InputCorrectionMicPath", 1, effectsLookup);
                LogFpaStateEffect(logTxt, "Fixed", "PowerLevelVariant", 1, effectsLookup);
                LogFpaFormulaEffect(logTxt, "User", "OutputCorrectionAcousticsAndVent", 1, effectsLookup);
                LogFpaFormulaEffect(logTxt, "User", "OutputCorrectionEarAnatomy", 1, effectsLookup);

                EndTag(logTxt, LoggingTag);

                // The parse delegate is passed to the sensor along with the text; with a null
                // logger nothing is sent.
                logger?.Sensor(logTxt.ToString(), FpaSensorName, null, input => XElement.Parse(input));
            }
            catch (Exception e)
            {
                // The fallback text is built by hand, without SerializeObject, and keeps the same
                // root element name.
                var logTxt = new StringBuilder();
                logTxt.AppendLine("\n<InputOutputCorrectionEffects>");
                logTxt.AppendLine($"\n Failed to log FPA effects!\nException: {e}");
                logTxt.AppendLine("</InputOutputCorrectionEffects>");

                logger?.Sensor(logTxt.ToString(), FpaSensorName, null, input => XElement.Parse(input));
            }
        }

        private static void LogFpaFormulaEffect(
            StringBuilder logTxt,
            string record,
            string effectName,
            int indent,
            ILookup<string, EffectSelection> effectsLookup)
        {
            // SingleOrDefault returns null when no selection of this type has the scope record and
            // throws when two do; that exception is caught in LogFpaEffects.
            var e = effectsLookup[effectName].OfType<EffectSelectionFormula>()
                .SingleOrDefault(effect => effect.ScopeRecord == record);

            if (e == null)
            {
                return;
            }

            BeginTag(logTxt, effectName, indent);
            SerializeObject(logTxt, "ScopeRecord", indent + 1, e.ScopeRecord);

            // Each parameter becomes its own child element named after its key, one level deeper
            // than the effect element.
            foreach (var paramPair in e.Parameters)
            {
                SerializeObject(logTxt, paramPair.Key, indent + 1, paramPair.Value);
            }

            EndTag(logTxt, effectName, indent);
        }

        private static void LogFpaStateEffect(
            StringBuilder logTxt,
            string record,
            string effectName,
            int indent,
            ILookup<string, EffectSelection> effectsLookup)
        {
            var e = effectsLookup[effectName].OfType<EffectSelectionState>()
                .SingleOrDefault(effect => effect.ScopeRecord == record);

            if (e == null)
            {
                return;
            }

            BeginTag(logTxt, effectName, indent);
            SerializeObject(logTxt, "ScopeRecord", indent + 1, e.ScopeRecord);
            // State effects carry a single State value instead of a parameter list.
            SerializeObject(logTxt, "State", indent + 1, e.State);

            EndTag(logTxt, effectName, indent);
        }

        /// <summary>
        /// Starts each tag on a new line indented by one space per level; EndTag mirrors this so
        /// opening and closing tags line up.
        /// </summary>
        private static void BeginTag(StringBuilder txt, string name, int level = 0)
        {
            txt.Append(Environment.NewLine);
            txt.Append(' ', level);
            txt.Append('<');
            txt.Append(name);
            txt.Append('>');
        }

        private static void EndTag(StringBuilder txt, string name, int level = 0)
        {
            txt.Append(Environment.NewLine);
            txt.Append(' ', level);
            txt.Append("</");
            txt.Append(name);
            txt.Append('>');
        }

        /// <summary>
        /// Traced for name SessionId, level 1 and the string abc: once the declaration is cut, what
        /// is left is a line break and &lt;string&gt;abc&lt;/string&gt;; the break gains two
        /// spaces, so the value sits one space deeper than the SessionId tags around it.
        /// </summary>
        private static void SerializeObject<T>(StringBuilder txt, string name, int level, T toSerialize)
        {
            BeginTag(txt, name, level);

            // A null value gives an empty element pair with nothing between the tags.
            if (toSerialize == null)
            {
                EndTag(txt, name, level);
                return;
            }

            // The runtime type is used, so a value held as object is serialized by its actual type
            // and wrapped in that type's root element.
            var x = new XmlSerializer(toSerialize.GetType());

            using (var builder = new Utf8StringWriter())
            {
                // Mapping an empty prefix to an empty namespace keeps the serializer from adding
                // xmlns attributes to the root element.
                var ns = new XmlSerializerNamespaces();
                ns.Add(string.Empty, string.Empty);
                x.Serialize(builder, toSerialize, ns);
                var serializedString = builder.ToString();
                var indexOfXmlDeclaration = serializedString.IndexOf(
                    "<?xml version",
                    StringComparison.OrdinalIgnoreCase);

                if (indexOfXmlDeclaration != -1)
                {
                    var indexOfLineBreak = serializedString.IndexOf('\n');

                    if (indexOfLineBreak == -1)
                    {
                        serializedString = serializedString.Insert(serializedString.IndexOf('>') + 1, "\n");
                        indexOfLineBreak = serializedString.IndexOf('\n') - 1;
                    }

                    // Removing indexOfLineBreak characters drops the declaration and any carriage
                    // return before the line feed, but keeps the line feed so the value starts on
                    // a fresh line.
                    serializedString = serializedString.Remove(0, indexOfLineBreak);
                }

                // Every line feed gets level + 1 spaces after it, so each line of the value is
                // indented one deeper than its wrapping tag; at level 0 the text is appended
                // unchanged.
                if (level > 0)
                {
                    var newLineWithIndent = "\n" + new string(' ', level + 1);
                    txt.Append(serializedString.Replace("\n", newLineWithIndent));
                }
                else
                {
                    txt.Append(serializedString);
                }
            }

            EndTag(txt, name, level);
        }

        // Disable warning stating that Dispose(bool) belongs to the parent class,
        // because .NET Standard 2.1 does not have Dispose<T>()
#pragma warning disable CA1063 // Implement IDisposable Correctly
        private class Utf8StringWriter : StringWriter
        {
            public Utf8StringWriter()
                : base(CultureInfo.InvariantCulture)
            {
            }

            /// <summary>
            /// Reporting UTF-8 instead of the UTF-16 a StringWriter reports by default changes the
            /// encoding named in the declaration, which is then cut off.
            /// </summary>
            public override Encoding Encoding => Encoding.UTF8;
        }
#pragma warning restore CA1063 // Implement IDisposable Correctly
    }
}
