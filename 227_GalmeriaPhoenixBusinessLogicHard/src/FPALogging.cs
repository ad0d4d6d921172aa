/*
 * Builds XML text records of fitting-session and feedback-measurement data and hands each one to
 * the logger's Sensor call, with XElement.Parse supplied to parse it. Each logging method opens a
 * root element, appends one child element per value through SerializeObject, closes the root and
 * then logs the text. A null logger makes each method return before any text is built. The builder
 * is plain text and nothing checks nesting, so BeginTag, the SerializeObject calls and EndTag must
 * run in that order for the result to parse as one element.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using Syrora.AudiologyService.TransformationEngine;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal class FPALogging
    {
        /// <summary>
        /// Writes session-wide values once, then per-side entries for every element of sides; a
        /// side listed twice yields repeated element names, which XML allows.
        /// </summary>
        internal static void LogSessionData(ILogging? logger, ExportSideableDeviceDataParameters sideableDeviceData, StrictSide[] sides)
        {
            if (logger is null) return;
            var str = new StringBuilder();
            BeginTag(str, "FPALogging1");
            // Invariant culture keeps the date separators and the comma before the milliseconds
            // the same on every machine culture.
            SerializeObject(str, "Time", 1, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff", System.Globalization.CultureInfo.InvariantCulture));
            SerializeObject(str, "SessionId", 1, sideableDeviceData.Id);
            SerializeObject(str, "ReleaseVersion", 1, sideableDeviceData.FittingSoftwareVersion);
            SerializeObject(str, "ClientID", 1, sideableDeviceData.OfficeClientId);
            SerializeObject(str, "Age", 1, sideableDeviceData.ClinicalPatient.AgeInMonths);
            foreach (var side in sides)
            {
                // The enum member name becomes the element-name suffix, so each side produces
                // distinctly named elements.
                var sideStr = Enum.GetName(typeof(StrictSide), side);
                SerializeObject(str, $"P1Rationale.{sideStr}", 1, sideableDeviceData.InstrumentSelection.Value(side).Programs[ProgramId.P1].RationaleName);
                // Audiogram elements appear only for sides that have measured audiograms, while
                // the rationale entry is written for every listed side.
                if (sideableDeviceData.ClinicalPatient.MeasuredAudiograms.HasSide(side))
                {
                    SerializeObject(str, $"AC.{sideStr}", 1, sideableDeviceData.ClinicalPatient.MeasuredAudiograms.Value(side).ACAudiogram);
                    SerializeObject(str, $"BC.{sideStr}", 1, sideableDeviceData.ClinicalPatient.MeasuredAudiograms.Value(side).BCAudiogram);
                }
            }
            EndTag(str, "FPALogging1");
            logger.Sensor(str.ToString(), "FPALogging", null, XElement.Parse, null);
        }

        internal static void LogGain(ILogging? logger,string sessionId, StrictSide side, Spectrum forwardGainSpectrum, Spectrum openLoopGainAtSoftGainSpectrum)
        {
            if (logger is null) return;
            var str = new StringBuilder();
            
            BeginTag(str, "FPALogging3");
            SerializeObject(str, "Time", 1, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff", CultureInfo.InvariantCulture));
            SerializeObject(str, "SessionId", 1, sessionId);
            SerializeObject(str, "Side", 1, Enum.GetName(typeof(StrictSide), side));
            SerializeObject(str, "ForwardGain", 1, forwardGainSpectrum);
            SerializeObject(str, "OpenLoopGainAtSoftGain", 1, openLoopGainAtSoftGainSpectrum);
            EndTag(str, "FPALogging3");
            logger.Sensor(str.ToString(), "FPALogging", null, XElement.Parse, null);
        }
        /// <summary>
        /// The caller's tagName becomes the root element, so one method serves several record
        /// kinds. A null FIR array leaves out its element entirely, whereas the other arrays always
        /// get an element.
        /// </summary>
        internal static void LogFeedbackMeasurementResult(ILogging? logger, string fittingSessionId, StrictSide side, string tagName, double[] gainLimitFor0dBLoopGain, double[] ventCompensationFull, double[] ventCompensationNonLinear, double[] ventCompensationLinear, double[]? firCoefficientsFront = null, double[]? firCoefficientsRear = null)
        {
            if (logger is null) return;
            var str = new StringBuilder();
            
            BeginTag(str, tagName);
            SerializeObject(str, "Time", 1, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff", CultureInfo.InvariantCulture));
            SerializeObject(str, "SessionId", 1, fittingSessionId);
            SerializeObject(str, "Side", 1, Enum.GetName(typeof(StrictSide), side));
            SerializeObject(str, "GainLimitFor0dBLoopGain", 1, gainLimitFor0dBLoopGain);
            SerializeObject(str, "VentCompensationFull", 1, ventCompensationFull);
            SerializeObject(str, "VentCompensationNonLinear", 1, ventCompensationNonLinear);
            SerializeObject(str, "VentCompensationLinear", 1, ventCompensationLinear);
            if (firCoefficientsFront is not null) SerializeObject(str, "FirCoefficientsFront", 1, firCoefficientsFront);
            if (firCoefficientsRear is not null) SerializeObject(str, "FirCoefficientsRear", 1, firCoefficientsRear);
            EndTag(str, tagName);
            logger.Sensor(str.ToString(), "FPALogging", null, XElement.Parse, null);
        }
        
        /// <summary>
        /// Each tag starts on a new line indented by level spaces: the root uses level 0 and the
        /// children use level 1.
        /// </summary>
        private static void BeginTag(StringBuilder txt, string name, int level = 0)
        {
            txt.Append("\n");
            txt.Append(new string(' ', level));
            txt.Append("<");
            txt.Append(name);
            txt.Append(">");
        }
        
        private static void EndTag(StringBuilder txt, string name, int level = 0)
        {
            txt.Append("\n");
            txt.Append(new string(' ', level));
            txt.Append("</");
            txt.Append(name);
            txt.Append(">");
        }

        /// <summary>
        /// Open and close tags are always written, so a null value gives an element with no
        /// content. XmlSerializer uses the runtime type; a double[] becomes an ArrayOfDouble
        /// element with double children.
        /// </summary>
        private static void SerializeObject<T>(StringBuilder txt, string name, int level, T? toSerialize)
        {
            BeginTag(txt, name, level);
            
            if (toSerialize is not null)
            {
                var ser = new XmlSerializer(toSerialize.GetType());
                using (var stringWriter = new Utf8StringWriter())
                {
                    var xmlns = new XmlSerializerNamespaces();
                    // Mapping the empty prefix to the empty namespace stops XmlSerializer from
                    // adding its default xsi and xsd declarations to the inner root.
                    xmlns.Add(string.Empty, string.Empty);
                    ser.Serialize(stringWriter, toSerialize, xmlns);
                    var innerXml = stringWriter.ToString();
                    // The XML declaration would be illegal inside the record, so the text before
                    // the first newline is cut; the newline itself is kept, so the inner root
                    // starts on its own line.
                    if (innerXml.IndexOf("<?xml version", StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        var iFirstNewLine = innerXml.IndexOf('\n');
                        innerXml = innerXml.Remove(0, iFirstNewLine);
                    }
                    // Every newline gets level+1 spaces after it, so at level 1 the serialized
                    // lines sit two spaces in, one deeper than the enclosing tag.
                    if (level > 0)
                    {
                        var s = new string(' ', level + 1);
                        txt.Append(innerXml.Replace("\n", $"\n{s}"));
                    }
                    else
                    {
                        txt.Append(innerXml);
                    }
                }
            }

            EndTag(txt, name, level);
        }
        
        /// <summary>
        /// A plain StringWriter reports UTF-16, so overriding Encoding makes the serializer's
        /// declaration name UTF-8; invariant culture fixes number formatting.
        /// </summary>
        private class Utf8StringWriter : StringWriter
        {
            public Utf8StringWriter() : base(CultureInfo.InvariantCulture)
            {
                
            }

            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
