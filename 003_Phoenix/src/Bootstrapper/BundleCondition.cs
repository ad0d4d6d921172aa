/*
 * Holds one WixBalCondition element's Message and Condition attributes, read at construction; a
 * missing attribute throws there.
 */
using System;
using System.Xml.Linq;

namespace Phoenix.Bootstrapper
{
    public class BundleCondition
    {
        public BundleCondition(XElement element)
        {
            Message = element.Attribute("Message").Value;
            Condition = element.Attribute("Condition").Value;
        }

        public string Message { get; }

        public string Condition { get; }
    }
}
