/*
 * Filters an XML tree by feature toggles. An element with a show attribute is kept only when one
 * of its listed features is enabled, and an element with a hide attribute is dropped when one is
 * enabled. A dropped element takes its whole subtree with it. Processing changes the passed
 * element in place and returns it. A first breadth-first pass decides and removes nodes, and a
 * second pass strips the marker attributes from what remains.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Galmeria.Phoenix.Configuration.FeatureToggles
{
    public class XmlFeatureTogglesProcessor<TEnum> : IXmlFeatureTogglesProcessor
        where TEnum : struct, IConvertible
    {
        /// <summary>
        /// Both names are matched case-insensitively against the attribute's local name, so any
        /// namespace prefix is ignored.
        /// </summary>
        private const string FeatureToggleHideAttrName = "FeatureToggleHide";

        private const string FeatureToggleShowAttrName = "FeatureToggleShow";

        private readonly IFeatureTogglesService<TEnum> featureTogglesService;

        private readonly ILoggerFactory loggerFactory;
        private ILogger logger;

        public XmlFeatureTogglesProcessor(IFeatureTogglesService<TEnum> featureTogglesService, ILoggerFactory loggerFactory)
        {
            this.featureTogglesService = featureTogglesService;
            this.loggerFactory = loggerFactory;
        }

        private ILogger Logger => logger ??= loggerFactory?.CreateLogger<XmlFeatureTogglesProcessor<TEnum>>();

        public XElement ProcessXmlFeatureToggles(XElement document)
        {
            // Must run before attribute removal, because the decisions are read from those
            // attributes.
            ApplyFeatureToggleAttributes(document);

            RemoveFeatureToggleAttributes(document);

            return document;
        }

        private void ApplyFeatureToggleAttributes(XElement document)
        {
            var queue = new Queue<XElement>();
            queue.Enqueue(document);

            while (queue.Any())
            {
                var item = queue.Dequeue();

                bool? shouldShowNode = ShouldElementBeShownOrHidden(item, FeatureToggleShowAttrName);
                bool? shouldHideNode = ShouldElementBeShownOrHidden(item, FeatureToggleHideAttrName);

                // Show and hide both true is a contradiction and aborts the whole run, whereas
                // show="A" with A off and hide="B" with B on simply removes the element.
                if (shouldShowNode != null && shouldShowNode.GetValueOrDefault() && shouldHideNode != null && shouldHideNode.GetValueOrDefault())
                {
                    var exception = new InvalidOperationException("Feature Toggles configuration requires to both show and hide the same XML node!");
                    Logger?.LogError(exception.Message, exception);

                    throw exception;
                }

                if ((shouldShowNode != null && !shouldShowNode.GetValueOrDefault()) || (shouldHideNode != null && shouldHideNode.GetValueOrDefault()))
                {
                    item.Remove();
                }
                else
                {
                    // Only kept elements have their children queued, so nothing beneath a removed
                    // node is evaluated or parsed.
                    foreach (var xElement in item.Elements())
                    {
                        queue.Enqueue(xElement);
                    }
                }
            }
        }

        private static void RemoveFeatureToggleAttributes(XElement document)
        {
            var queue = new Queue<XElement>();
            queue.Enqueue(document);

            while (queue.Any())
            {
                var item = queue.Dequeue();

                GetAttribute(item, FeatureToggleShowAttrName)?.Remove();
                // Runs over every surviving element, since the first pass leaves the attributes in
                // place.
                GetAttribute(item, FeatureToggleHideAttrName)?.Remove();

                foreach (var xElement in item.Elements())
                {
                    queue.Enqueue(xElement);
                }
            }
        }

        private bool? ShouldElementBeShownOrHidden(XElement element, string showOrHideAttributeName)
        {
            XAttribute attr = GetAttribute(element, showOrHideAttributeName);

            if (attr == null)
            {
                return null;
            }

            // Any stops at the first enabled feature, so with "A, Bogus" and A on, the invalid
            // second name is never parsed.
            return attr.Value.Split(',')
                .Select(ParseFeatureName)
                .Any(featureTogglesService.IsEnabled);
        }

        private static XAttribute GetAttribute(XElement element, string attrName)
        {
            return element.Attributes()
                .FirstOrDefault(x => x.Name.LocalName.Equals(attrName, StringComparison.OrdinalIgnoreCase));
        }

        private TEnum ParseFeatureName(string name)
        {
            // Parsing trims each entry and ignores case; an empty entry, as in "A,,B", fails here
            // and throws.
            if (Enum.TryParse<TEnum>(name.Trim(), true, out var result))
            {
                return result;
            }

            var exception = new FeatureTogglesException($"Invalid feature name: '{name}'.");
            Logger?.LogError(exception.Message, exception);

            throw exception;
        }
    }
}
