/*
 * Turns each parameter node of a transformation plan into a delegate that produces its value
 * later, given an input provider, a map of function outputs and the program slot being processed.
 * Literal values are parsed once, when the delegate is built. Linked values are dispatched on the
 * first dot-separated part of the link to ProdRegs, function-output, configuration-constant,
 * variant, program-template, HIPC, HI or HIID lookups. Shape errors in a link are thrown while the
 * delegate is built, whereas missing data fails only when it runs. Constant links resolve their
 * nested input nodes recursively through the same entry point.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Syrora.MpHal.ProdRegsTransformationEngine.Definition;
    using Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan;

    internal static class InputParameterResolver
    {
        internal static Func<IInputProvider, IReadOnlyDictionary<string, object>, ProgramSlotInfo, object>
            ResolveParameter(ParameterNode inputParameter)
        {
            ArgumentNullException.ThrowIfNull(inputParameter, nameof(inputParameter));

            // A blank link means the node carries a literal in Value, typed by Type.
            if (string.IsNullOrWhiteSpace(inputParameter.Link))
            {
                return ResolveParameterValue(inputParameter);
            }

            return ResolveParameterLink(inputParameter);
        }

        private static Func<IInputProvider, IReadOnlyDictionary<string, object>, ProgramSlotInfo, object>
            ResolveParameterValue(ParameterNode inputNode)
        {
            // Parsing happens here, once per node, so a malformed literal fails at build time and
            // every call returns the same captured object.
            var convertedValue = ValueParser.ParseValue(inputNode.Value, inputNode.Type);
            return (_, _, _) => convertedValue;
        }

        private static Func<IInputProvider, IReadOnlyDictionary<string, object>, ProgramSlotInfo, object>
            ResolveParameterLink(ParameterNode inputNode)
        {
            var link = inputNode.Link;
            var linkParts = link.Split('.');
            if (linkParts.Length == 1)
            {
                return null;
            }

            // Only the first segment chooses the source; each branch checks the remaining segments
            // itself.
            switch (linkParts[0])
            {
                case "ProdRegs":
                    return ResolveProdRegsLink(linkParts.Skip(1));

                case "Functions":
                    return ResolveFunctionsLink(linkParts.Skip(1));

                case "ASTHI":
                case "CACP":
                case "HWIP":
                case "CCP":
                case "FSPlatform":
                    // Each nested input becomes its own delegate keyed by its Name. Duplicate
                    // names make ToDictionary throw, and a node without Inputs gets an empty map.
                    var inputParameterLookUps =
                        inputNode.Inputs?.ToDictionary(input => input.Name, ResolveParameter)
                        ?? new Dictionary<string, Func<IInputProvider, IReadOnlyDictionary<string, object>, ProgramSlotInfo, object>>();
                    return ResolveConfigurationConstantLink(link, inputParameterLookUps);

                case "FVM":
                    return ResolveConfigurationVariabilityLink(link);

                case "PTM":
                    return ResolveProgramTemplateLink(link);

                case "HIPC":
                    return ResolveHipcLink(link);

                case "HI":
                    return ResolveHiLink(link);

                case "HIID":
                    return ResolveHiidLink(link);

                default:
                    throw new ArgumentException(
                        $"The first part '{linkParts[0]}' of the link '{link}' is not recognized as a provider source.",
                        nameof(inputNode));
            }
        }

        private static Func<IInputProvider, IReadOnlyDictionary<string, object>, ProgramSlotInfo, object>
            ResolveProgramTemplateLink(string link)
        {
            var linkParts = link.Split('.').ToArray();
            // Two names get special treatment: PTM.Template yields the current slot's template id
            // and PTM.Templates yields the array from GetProgramSlots. Any other PTM link is
            // treated as a program variant name.
            if (linkParts.Length == 2)
            {
                if (linkParts.Last() == "Template")
                {
                    return (provider, _, sourceInfo) =>
                               provider.ProdRegsInputProvider.GetProgramTemplate(sourceInfo.ProdRegsProgramSlot);
                }

                if (linkParts.Last() == "Templates")
                {
                    return (provider, _, _) => provider.ProdRegsInputProvider.GetProgramSlots();
                }
            }

            // The template id comes from the slot being processed, so ProdRegsProgramSlot must be
            // set; a null slot makes GetProgramTemplate throw ArgumentNullException.
            return (provider, _, sourceInfo) =>
                       {
                           var programTemplateId =
                               provider.ProdRegsInputProvider.GetProgramTemplate(sourceInfo.ProdRegsProgramSlot);
                           return provider.ConfigurationInputProvider.SelectVariability(programTemplateId, link);
                       };
        }

        private static Func<IInputProvider, IReadOnlyDictionary<string, object>, ProgramSlotInfo, object>
            ResolveHipcLink(string link)
        {
            return (provider, _, _) => provider.ConfigurationInputProvider.SelectHipc(link);
        }

        private static Func<IInputProvider, IReadOnlyDictionary<string, object>, ProgramSlotInfo, object>
            ResolveHiLink(string link)
        {
            return (provider, _, _) => provider.ConfigurationInputProvider.SelectHi(link);
        }

        private static Func<IInputProvider, IReadOnlyDictionary<string, object>, ProgramSlotInfo, object>
            ResolveHiidLink(string link)
        {
            return (provider, _, _) => provider.ConfigurationInputProvider.SelectHiid(link);
        }

        private static Func<IInputProvider, IReadOnlyDictionary<string, object>, ProgramSlotInfo, object>
            ResolveConfigurationVariabilityLink(string link)
        {
            return (provider, _, _) => provider.ConfigurationInputProvider.SelectVariability(link);
        }

        private static
            Func<IInputProvider, IReadOnlyDictionary<string, object>, ProgramSlotInfo,
                object> ResolveConfigurationConstantLink(
                string link,
                Dictionary<string, Func<IInputProvider, IReadOnlyDictionary<string, object>, ProgramSlotInfo, object>>
                    inputParameterLookUps)
        {
            // Nested inputs are evaluated on every call with the same provider, function outputs
            // and slot, so an input may itself be a ProdRegs or function link.
            return (provider, functionOutputs, sourceInfo) =>
                       {
                           var inputs = inputParameterLookUps.ToDictionary(
                               pair => pair.Key,
                               pair => pair.Value(provider, functionOutputs, sourceInfo));

                           return provider.ConfigurationInputProvider.SelectConstant(link, inputs);
                       };
        }

        private static Func<IInputProvider, IReadOnlyDictionary<string, object>, ProgramSlotInfo, object>
            ResolveFunctionsLink(IEnumerable<string> linkParts)
        {
            var linkPartArray = linkParts.ToArray();
            // Exactly two parts must follow the Functions prefix; Functions.A.B looks up the key
            // A.B in the function output map.
            if (linkPartArray.Length != 2)
            {
                throw new ArgumentOutOfRangeException(
                    string.Format(CultureInfo.InvariantCulture, "linkParts: {0}", string.Join(".", linkPartArray)));
            }

            var link = string.Join(".", linkPartArray);
            return (_, functionOutputs, _) =>
                       {
                           // Function outputs exist only at evaluation time, so a missing key
                           // surfaces here as KeyNotFoundException rather than during building.
                           if (!functionOutputs.TryGetValue(link, out var functionOutput))
                           {
                               throw new KeyNotFoundException(
                                   $"Could not find {link} in function output dictionary.");
                           }

                           return functionOutput;
                       };
        }

        private static Func<IInputProvider, IReadOnlyDictionary<string, object>, ProgramSlotInfo, object>
            ResolveProdRegsLink(IEnumerable<string> linkParts)
        {
            var linkPartArray = linkParts.ToArray();
            // Exactly three parts must follow the ProdRegs prefix: ProdRegs.Program.X.Y gives
            // scope Program and ParameterKey(X, Y).
            if (linkPartArray.Length != 3)
            {
                throw new ArgumentOutOfRangeException(
                    string.Format(CultureInfo.InvariantCulture, "linkParts: {0}", string.Join(".", linkPartArray)));
            }

            var scope = linkPartArray.First();
            var parameterKey = new ParameterKey(linkPartArray[1], linkPartArray[2]);

            switch (scope)
            {
                // Program scope depends on the slot being processed, while General scope ignores
                // it.
                case "Program":
                    return (provider, _, sourceInfo) => provider.ProdRegsInputProvider.SelectProgramParameter(
                        parameterKey,
                        sourceInfo);
                case "General":
                    return (provider, _, _) => provider.ProdRegsInputProvider.SelectGeneralParameter(parameterKey);

                default:
                    throw new ArgumentException(
                        "The scope part in the ProdRegs link expression is not recognized.",
                        nameof(linkParts));
            }
        }
    }
}
