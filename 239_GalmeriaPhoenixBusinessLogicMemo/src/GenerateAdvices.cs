/*
 * Produces advice ids for a memory session by loading advice rules from embedded XML resources,
 * chosen by a fragment of the resource name, deserializing each rule into an AdviceCalculation and
 * evaluating it. The per-program variants keep only rules whose ProgramIndex is the one-based
 * program number or "Any", and pass the index on to the parameter resolver. The volume control
 * variants pass the advice configuration and drop every other id when the not-representative id
 * appears. The usage variants pass null, so their VC parameters read False.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    [Export(typeof(IGenerateAdvices), IsSingleton = true)]
    internal class GenerateAdvices : IGenerateAdvices
    {
        public IEnumerable<string> GetVolumeControlAdvices(MemorySession memorySession, IAdviceConfiguration adviceConfiguration)
        {
            var xmls = typeof(GenerateAdvices)
                .Assembly.GetManifestResourceNames()
                .Where(an => an.Contains("Advice.AllPrograms.VCUsage") && an.Contains(".xml")).ToArray();
            var serializer = new XmlSerializer(typeof(AdviceCalculation));
            // Select is deferred, so resources are deserialized only as EvaluateAdvices enumerates
            // them.
            var adviceConditions = xmls
                .Select(xml => serializer.Deserialize(typeof(GenerateAdvices).Assembly.GetManifestResourceStream(xml) ?? Stream.Null) as AdviceCalculation);

            // ToArray runs every rule before FilterVcAdvices, which needs the whole list to look
            // for the not-representative id; because the method is an iterator, none of this
            // happens until the caller enumerates.
            var vcAdviceIds = EvaluateAdvices(memorySession, adviceConfiguration, adviceConditions).ToArray();
            foreach (var adviceId in FilterVcAdvices(vcAdviceIds))
            {
                yield return adviceId;
            }
        }

        public IEnumerable<string> GetVolumeControlAdvices(MemorySession memorySession, int programIndex, IAdviceConfiguration adviceConfiguration)
        {
            var xmls = typeof(GenerateAdvices)
                .Assembly
                .GetManifestResourceNames()
                .Where(an => an.Contains("Advice.Program.VCUsage.") && an.Contains(".xml"))
                .ToArray();

            var serializer = new XmlSerializer(typeof(AdviceCalculation));
            var adviceConditions = xmls
                .Select(xml => serializer.Deserialize(typeof(GenerateAdvices).Assembly.GetManifestResourceStream(xml) ?? Stream.Null) as AdviceCalculation)
                .ToArray();

            // Rules store the program as one-based text, so programIndex 0 matches "1".
            var programString = (programIndex + 1).ToString(CultureInfo.InvariantCulture);
            var filtered = adviceConditions.Where(adviceSpecs => adviceSpecs.ProgramIndex == programString || adviceSpecs.ProgramIndex == "Any");

            var vcAdviceIds = EvaluateAdvices(memorySession, adviceConfiguration, filtered, programIndex).ToArray();
            foreach (var adviceId in FilterVcAdvices(vcAdviceIds))
            {
                yield return adviceId;
            }
        }

        public IEnumerable<string> GetUsageLoggingAdvices(MemorySession memorySession)
        {
            var xmls = typeof(GenerateAdvices)
                .Assembly.GetManifestResourceNames()
                .Where(an => an.Contains("Advice.AllPrograms.ProgramUsage") && an.Contains(".xml")).ToArray();
            var serializer = new XmlSerializer(typeof(AdviceCalculation));
            var adviceConditions = xmls
                .Select(xml => serializer.Deserialize(typeof(GenerateAdvices).Assembly.GetManifestResourceStream(xml) ?? Stream.Null) as AdviceCalculation);

            // Returned lazily: the rules are read and evaluated again each time the result is
            // enumerated.
            return EvaluateAdvices(memorySession, null, adviceConditions);
        }

        public IEnumerable<string> GetUsageLoggingAdvices(MemorySession memorySession, int programIndex)
        {
            var xmls = typeof(GenerateAdvices)
                .Assembly
                .GetManifestResourceNames()
                .Where(an => an.Contains("Advice.Program.ProgramUsage") && an.Contains(".xml"))
                .ToArray();

            var serializer = new XmlSerializer(typeof(AdviceCalculation));
            var adviceConditions = xmls
                .Select(xml => serializer.Deserialize(typeof(GenerateAdvices).Assembly.GetManifestResourceStream(xml) ?? Stream.Null) as AdviceCalculation)
                .ToArray();

            var programString = (programIndex + 1).ToString(CultureInfo.InvariantCulture);

            var filtered = adviceConditions.Where(adviceSpecs => adviceSpecs.ProgramIndex == programString || adviceSpecs.ProgramIndex == "Any");

            return EvaluateAdvices(memorySession, null, filtered, programIndex);
        }

        static IEnumerable<string> FilterVcAdvices(string[] vcAdviceIds)
        {
            if (vcAdviceIds.Contains(DataLoggingConstants.VCDataNotRepresentative))
            {
                // Only display data not representative
                return new[] { DataLoggingConstants.VCDataNotRepresentative };
            }

            return vcAdviceIds;
        }

        private IEnumerable<string> EvaluateAdvices(MemorySession memorySession, IAdviceConfiguration adviceConfiguration, IEnumerable<AdviceCalculation> adviceSpecs, int programIndex = -1)
        {
            foreach (var spec in adviceSpecs)
            {
                // A new resolver per rule recomputes all session values and VC flags; programIndex
                // -1 from the all-program callers leaves the program share at 0.
                var adviceParameterResolver = new AdviceParameterResolver(memorySession, programIndex, adviceConfiguration);
                if (spec.Evaluate(adviceParameterResolver))
                {
                    // Only rules that evaluate true yield an id, which may gain a suffix listing
                    // programs, as DecorateAdviceWithParameters builds it.
                    yield return adviceParameterResolver.DecorateAdviceWithParameters(spec.AdviceId);
                }
            }
        }
    }
}
