using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Syrora.MpHal.HIConnectionManager
{
    /// <summary>
    /// Mapping to translate hardware based Error Ids to business specific ones.
    /// </summary>
    public class ErrorIdMapping
    {
        private static ErrorIdMapping instance;
        /// <summary>
        /// The instance is created lazily without locking; two threads racing here can each parse
        /// the contract, and the last assignment wins.
        /// </summary>
        public static ErrorIdMapping Instance() => instance ?? (instance = new ErrorIdMapping());

        private readonly IDictionary<ErrorId, string> errorMap = new Dictionary<ErrorId, string>();

        private ErrorIdMapping()
        {
            // Create error map from error Id contract
            var xmlDefinition = Resource.ErrorIdContract;
            var doc = XElement.Parse(xmlDefinition);

            // Every child element must have halId and businessId attributes, or Value throws a
            // NullReferenceException and the mapping cannot be built.
            foreach (var element in doc.Elements())
            {
                var halId = element.Attribute("halId").Value;
                // Enum parsing ignores case, so "undefined" matches ErrorId.Undefined; a halId
                // with no enum member throws ArgumentException.
                if (!Enum.TryParse(halId, true, out ErrorId hearingInstrumentId))
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No matching error Id found for {0}", halId));
                }

                var businessId = element.Attribute("businessId").Value;
                // Add throws if two elements map to the same ErrorId, so duplicate entries in the
                // contract make construction fail.
                errorMap.Add(hearingInstrumentId, businessId);
            }
        }

        /// <summary>
        /// Get the business 3-character string from an infrastructure Id.
        /// </summary>
        /// <param name="errorId">Id to convert</param>
        /// <returns>3-character string</returns>
        /// <exception cref="ArgumentException">When no mapping was found for the specified Id</exception>
        public string GetBusinessErrorId(ErrorId errorId)
        {
            // An ErrorId with no contract entry throws instead of returning a default code.
            if (!errorMap.TryGetValue(errorId, out string businessErrorId))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No matching error Id found for enum {0}", errorId));
            }

            return businessErrorId;
        }
    }
}
