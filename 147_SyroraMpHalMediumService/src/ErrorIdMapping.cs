/*
 * Translates ErrorId values into business error id strings using a table loaded from an XML
 * resource. Instance creates the single object on first call; its constructor reads the halId and
 * businessId attributes of every child element of the XML root into a dictionary, after which
 * GetBusinessErrorId is a plain lookup. If loading throws, no instance is stored and the next call
 * to Instance parses again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Syrora.MpHal.MediumService
{
    public class ErrorIdMapping
    {
        private static ErrorIdMapping instance;

        public static ErrorIdMapping Instance() => instance ?? (instance = new ErrorIdMapping());

        private readonly IDictionary<ErrorId, string> errorMap = new Dictionary<ErrorId, string>();

        private ErrorIdMapping()
        {
            var xmlDocument = Resource.ErrorIdContract;
            XElement xmlRoot = XElement.Parse(xmlDocument);
            foreach (XElement errorElement in xmlRoot.Elements())
            {
                string communicationErrorIdString = errorElement.Attribute("halId").Value;
                ErrorId communicationErrorId;
                // halId is matched against ErrorId names ignoring case; a value with no matching
                // member stops loading with ArgumentException.
                if (!Enum.TryParse(communicationErrorIdString, true, out communicationErrorId))
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No matching error Id found for {0}", communicationErrorIdString));
                }

                string businessErrorId = errorElement.Attribute("businessId").Value;
                // Add throws ArgumentException if two elements share the same halId.
                this.errorMap.Add(communicationErrorId, businessErrorId);
            }
        }

        public string GetBusinessErrorId(ErrorId errorId)
        {
            string businessErrorId;
            // An ErrorId without an XML entry throws ArgumentException instead of returning null.
            if (!this.errorMap.TryGetValue(errorId, out businessErrorId))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No matching error Id found for enum {0}", errorId));
            }

            return businessErrorId;
        }
    }
}
