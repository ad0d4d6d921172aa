/*
 * Builds, on first use, one shared table from the XML contract resource that maps each ErrorId to
 * a business identifier string, and then answers lookups from it. The constructor reads each child
 * element of the root, parses its halId attribute case-insensitively into ErrorId and stores its
 * businessId attribute, which is stored as null when absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Syrora.MpHal.Ninjago
{
    /// <summary>
    /// Maps the internal error identifiers to business error identifiers, as defined in the error id contract resource.
    /// </summary>
    public class ErrorIdMapping
    {
        private static ErrorIdMapping? instance;

        private readonly IDictionary<ErrorId, string?> errorMap = new Dictionary<ErrorId, string?>();

        public static ErrorIdMapping Instance()
        {
            return instance ??= new ErrorIdMapping();
        }

        private ErrorIdMapping()
        {
            var contract = Resource.ErrorIdContract;
            var root = XElement.Parse(contract);
            foreach (var element in root.Elements())
            {
                var halId = element.Attribute("halId")?.Value;
                // A missing or unknown halId fails the whole load, and a repeated halId makes
                // Dictionary.Add throw, so the contract must list each identifier once.
                if (!Enum.TryParse<ErrorId>(halId, true, out var errorId))
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No matching error Id found for {0}", halId));
                }

                var businessId = element.Attribute("businessId")?.Value;
                errorMap.Add(errorId, businessId);
            }
        }

        /// <summary>
        /// An ErrorId not in the contract throws rather than returning null; null comes back only
        /// when the contract entry lacks businessId.
        /// </summary>
        public string? GetBusinessErrorId(ErrorId errorId)
        {
            if (!errorMap.TryGetValue(errorId, out var businessId))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No matching error Id found for enum {0}", errorId));
            }

            return businessId;
        }
    }
}
