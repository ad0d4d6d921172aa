/*
 * Maps each ErrorId to a business error id string read from an embedded XML contract. The map is
 * built on first request and reused afterwards, and ChipServiceException.BusinessErrorId reads
 * from it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Syrora.MpHal.ChipService
{
    public class ErrorIdMapping
    {
        private static ErrorIdMapping instance;

        public static ErrorIdMapping Instance()
        {
            if (instance == null)
            {
                instance = new ErrorIdMapping();
            }
            return instance;
        }

        private readonly IDictionary<ErrorId, string> errorMap = new Dictionary<ErrorId, string>();

        private ErrorIdMapping()
        {
            string errorIdContract = Resource.ErrorIdContract;
            // Each child element of the root must carry halId and businessId attributes; a missing
            // attribute makes .Value throw NullReferenceException.
            System.Xml.Linq.XElement xml = System.Xml.Linq.XElement.Parse(errorIdContract);

            foreach (XElement element in xml.Elements())
            {
                string halId = element.Attribute("halId").Value;
                // Parsing ignores case, and a halId that names no ErrorId member aborts
                // construction with ArgumentException.
                if (!Enum.TryParse(halId, true, out ErrorId errorId))
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No matching error Id found for {0}", halId));
                }
                string businessId = element.Attribute("businessId").Value;
                // Add throws if two elements map the same ErrorId.
                errorMap.Add(errorId, businessId);
            }
        }

        public string GetBusinessErrorId(ErrorId errorId)
        {
            // An ErrorId absent from the contract throws instead of returning null.
            if (!errorMap.TryGetValue(errorId, out string businessId))
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No matching error Id found for enum {0}", errorId));
            return businessId;
        }
    }
}
