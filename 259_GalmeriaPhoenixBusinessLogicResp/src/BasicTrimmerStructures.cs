/*
 * Builds a trimmer object from an XML element. ParseConfig reads the trimmerLocator attribute, the
 * Default child and every State child, keyed by its value attribute, and stores them in the raw
 * fields of BasicTrimmerStructure. It then calls ConvertBasicToFullBlown so the subclass can turn
 * that raw XML into typed values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    internal abstract class BasicTrimmerStructure
    {
        public string Locator;
        public Dictionary<string, XElement> basicStates = new Dictionary<string, XElement>();
        public XElement basicDefault;

        //sets the class's properties according to the changes made
        public abstract void ConvertBasicToFullBlown();
    }


    internal class ResponseEngineConfigurationTrimmerUtility
    {
        //responsible for finding basics
        private ResponseEngineConfigurationTrimmerUtility() { }

        /// <summary>
        /// Returns null (the default of a class type) when an ArgumentException is thrown. For
        /// example, two State elements with the same value attribute make Dictionary.Add reject the
        /// second one, and the logged warning names the element.
        /// </summary>
        public static T ParseConfig<T>(XElement element, ILogging Logger) where T : BasicTrimmerStructure, new()
        {
            try
            {
                string basicLocator = element.Attribute(XName.Get("trimmerLocator")).Value;
                XElement basicDefault = element.Element(XName.Get("Default"));
                Dictionary<string, XElement> basicStates = new Dictionary<string,XElement>();

                foreach (var state in element.Elements(XName.Get("State")))
                {
                    basicStates.Add(state.Attribute(XName.Get("value")).Value, state);
                }

                T curveTrimmer = new T();
                curveTrimmer.Locator = basicLocator;
                curveTrimmer.basicDefault = basicDefault;
                curveTrimmer.basicStates = basicStates;

                // Must run after the three assignments above, because subclasses build their typed
                // values from Locator, basicDefault and basicStates.
                curveTrimmer.ConvertBasicToFullBlown();

                return curveTrimmer;
            }
            catch (System.ArgumentException exc)
            {
                Logger.Warn(FormattableString.Invariant($"Exception by parsing element {element.Name}, '{exc.Message}' ->!"));
            }

            return default(T);
        }
    }
}
