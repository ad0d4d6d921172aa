/*
 * Turns an XML command map into an ICommandMapContainer. Every "protocol" element at any depth
 * becomes a CommandDefinition, and every "event" element becomes an EventDefinition. Names are
 * dotted paths built from the enclosing "provider" names plus the element's own name. Each
 * definition is filled by a fixed sequence of Parse helpers that read attributes and child
 * elements such as opcode, statuscode, input/output/local, encoder and decoder. Commands are built
 * in two passes: the first creates all definitions, and the second resolves checkcode references
 * against the finished list, so a check may name a command that appears later in the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal class CommandMapLoader
    {
        /// <summary>
        /// A null document throws ArgumentNullException; otherwise the whole map is parsed eagerly
        /// and any malformed element throws from the helpers below.
        /// </summary>
        public static ICommandMapContainer Load(XDocument commandMap)
        {
            ArgumentNullException.ThrowIfNull(commandMap);
            return CreateCommandMapContainer(commandMap);
        }
        /// <summary>
        /// Built once when the type is initialised and shared by every Load call.
        /// RequireTransaction matches command names against these prefixes.
        /// </summary>
        private static readonly IHiCommandWithoutTransactionValidator[] HICommandWithoutTransactionValidators = new HiCommandWithoutTransactionValidatorFactory().Create();

        /// <summary>
        /// Commands are parsed before events, and both lists go to the container, which indexes
        /// them by name.
        /// </summary>
        private static ICommandMapContainer CreateCommandMapContainer(XDocument commandMap)
        {
            var commands = new List<CommandDefinition>();
            var events = new List<EventDefinition>();
            ParseProtocols(commandMap, commands);
            ParseEvents(commandMap, events);
            return new CommandMapContainer(commands, events);
        }

        private static void ParseEvents(XDocument commandMap, List<EventDefinition> events)
        {
            // Descendants finds events at any nesting depth, so events under providers get dotted
            // names the same way protocols do.
            var elements = commandMap.Descendants("event").ToList();
            foreach (var el in elements)
            {
                // Events get a service id, name, parameters, event code and decoder, but no opcode
                // data, status codes, encoder or check. The result of ParseServiceId is ignored,
                // so no transaction flag is set for events.
                var eventDefinition = new EventDefinition();
                ParseServiceId(el, eventDefinition);
                ParseName(el, eventDefinition);
                ParseParameters(el, eventDefinition);
                ParseEventCode(el, eventDefinition);
                ParseDecoder(el, eventDefinition);
                events.Add(eventDefinition);
            }
        }

        private static void ParseProtocols(XDocument commandMap, List<CommandDefinition> commands)
        {
            var elements = commandMap.Descendants("protocol").ToList();
            foreach (var el in elements)
            {
                // The name is set here and set again by ParseBasicInformation with the same
                // result. ParseEncoder and ParseDecoder hand the definition to the Encoder and
                // Decoder after its name and parameters are already filled.
                var commandDefinition = new CommandDefinition();
                ParseName(el, commandDefinition);
                ParseBasicInformation(el, commandDefinition);
                ParseStatusCodes(el, commandDefinition);
                ParseParameters(el, commandDefinition);
                ParseEncoder(el, commandDefinition);
                ParseDecoder(el, commandDefinition);
                // RequireTransaction is assigned only when ParseServiceId reports a non-zero id;
                // otherwise the definition keeps whatever value it already had.
                if (ParseServiceId(el, commandDefinition))
                {
                    commandDefinition.RequireTransaction = RequireTransaction(commandDefinition.Name);
                }

                commands.Add(commandDefinition);
            }

            // This second pass needs every command already in the list, because ParseCheck looks
            // up both the owning command and the referenced one with Single.
            foreach (var el in elements)
            {
                ParseCheck(el, commands);
            }
        }

        /// <summary>
        /// The serviceId is read from the parent element, not from the protocol or event itself. It
        /// is read first as a plain int, and only if that fails with hex allowed. If neither read
        /// succeeds, ServiceId stays int.MaxValue. The result is variableName != 0, so a parsed id
        /// of 16 stores 16 and returns true, while a parsed id of 0 stores 0 but returns false.
        /// </summary>
        internal static bool ParseServiceId(XElement protocolElement, BaseDefinition definition)
        {
            var serviceId = int.MaxValue;
            var variableName = 0;

            if ((protocolElement.Parent != null && protocolElement.Parent.TryExtractIntFromAttribute("serviceId", out variableName)) || (protocolElement.Parent != null && protocolElement.Parent.TryExtractIntAllowHexValueFromAttribute("serviceId", out variableName)))
            {
                serviceId = variableName;
            }

            definition.ServiceId = serviceId;
            return variableName != 0;
        }

        /// <summary>
        /// Ancestors yields the nearest provider first, and Reverse puts the outermost first. So
        /// protocol "x" inside provider "b" inside provider "a" becomes "a.b.x", and a protocol
        /// with no provider keeps its bare name.
        /// </summary>
        private static void ParseName(XElement protocolElement, BaseDefinition definition)
        {
            var provider = string.Join(".", protocolElement.Ancestors("provider").Select(p => p.ExtractStringFromAttribute("name")).Reverse());
            var name = protocolElement.ExtractStringFromAttribute("name");
            definition.Name = string.IsNullOrEmpty(provider) ? name : provider + "." + name;
        }

        /// <summary>
        /// The eventcode child is optional; without it EventCode and Codec are left untouched. The
        /// value is cast to byte, so in the default unchecked context only its low eight bits are
        /// kept.
        /// </summary>
        internal static void ParseEventCode(XElement eventElement, EventDefinition eventDefinition)
        {
            var eventcodeElement = eventElement.Element("eventcode");
            if (eventcodeElement != null)
            {
                eventDefinition.EventCode = (byte)eventcodeElement.ExtractIntAllowHexValueFromAttribute("value");
                eventDefinition.Codec = eventcodeElement.Attribute("codec")?.Value;
            }
        }

        /// <summary>
        /// Runs only when opcode has a checkcode child. It attaches to the command a
        /// CommandCheckDefinition naming another command, an outlet and a value. Single throws if
        /// either name matches no command or more than one. The value attribute must be present,
        /// because its Value is read without a null check.
        /// </summary>
        internal static void ParseCheck(XElement protocolElement, IEnumerable<CommandDefinition> commands)
        {
            var op = protocolElement.Element("opcode");
            var check = op?.Element("checkcode");
            if (check == null)
            {
                return;
            }
            // The owning command's full name is rebuilt exactly as in ParseName so that it can be
            // found in the list.
            var paraents = protocolElement.Ancestors("provider").Select(p => p.ExtractStringFromAttribute("name")).Reverse().ToArray();
            var simpleName = protocolElement.ExtractStringFromAttribute("name");

            var commandName = string.IsNullOrEmpty(string.Join(".", paraents)) ? simpleName : string.Join(".", paraents) + "." + simpleName;
            var command = commands.Single(c => c.Name.Equals(commandName));

            // protocolTask is compared with full names as written, so it must include the provider
            // path, e.g. "session.open_session".
            var checkCommandName = check.ExtractStringFromAttribute("protocolTask");
            var checkCmd = commands.Single(c => c.Name.Equals(checkCommandName));

            var checkOutlet = check.ExtractStringFromAttribute("outlet");
            var checkValue = check.Attribute("value").Value;
            command.Check = new CommandCheckDefinition(checkCmd, checkOutlet, checkValue);
        }

        /// <summary>
        /// Everything here comes from the opcode child; when there is none, the opcode fields are
        /// left as they were. For each boolean flag the Try result is discarded, and whatever the
        /// call writes to its out variable is stored.
        /// </summary>
        internal static void ParseBasicInformation(XElement protocolElement, CommandDefinition commandDefinition)
        {
            ParseName(protocolElement, commandDefinition);
            var opcode = protocolElement.Element("opcode");
            if (opcode != null)
            {
                commandDefinition.OperationCode = (byte)opcode.ExtractIntAllowHexValueFromAttribute("value");
                commandDefinition.Codec = opcode.Attribute("codec")?.Value;
                opcode.TryExtractBoolFromAttribute("concatenable", out var concatenable);
                commandDefinition.Concatenable = concatenable;
                opcode.TryExtractBoolFromAttribute("activates", out var activateRegion);
                commandDefinition.ActivateRegion = activateRegion;
                opcode.TryExtractBoolFromAttribute("combinable", out var combinable);
                commandDefinition.Combinable = combinable;
                opcode.TryExtractBoolFromAttribute("combinedStatus", out var combinedStatus);
                commandDefinition.CombinedStatus = combinedStatus;

                // MaxConcatenations is -1 unless a maxConcatenations attribute parses as an int.
                commandDefinition.MaxConcatenations = -1;
                if (opcode.TryExtractIntFromAttribute("maxConcatenations", out var maxConcatenations))
                {
                    commandDefinition.MaxConcatenations = maxConcatenations;
                }
            }
        }

        /// <summary>
        /// StatusCodes is replaced only when an opcode exists; an opcode with no statuscode
        /// children gives an empty list. Retry is false when the attribute is absent, and the
        /// &amp;&amp; keeps the missing attribute from being parsed.
        /// </summary>
        internal static void ParseStatusCodes(XElement protocolElement, CommandDefinition definition)
        {
            var op = protocolElement.Element("opcode");
            if (op != null)
            {
                var status = op.Elements("statuscode");
                definition.StatusCodes = status.Select(e => new CommandStatusCode
                {
                    Name = e.ExtractStringFromAttribute("name", false),
                    Value = e.ExtractIntAllowHexValueFromAttribute("value"),
                    Retry = e.Attribute("retry") != null && e.ExtractBoolFromAttribute("retry")
                }).ToList();
            }
        }

        /// <summary>
        /// Builds three lists from the input, output and local child elements; each list numbers
        /// its own parameters starting at 0.
        /// </summary>
        internal static void ParseParameters(XElement protocolElement, BaseDefinition definition)
        {
            var inputParameters = ParseCommandParameterDefinition(protocolElement, "input");
            var outputParameters = ParseCommandParameterDefinition(protocolElement, "output");
            var localParameters = ParseCommandParameterDefinition(protocolElement, "local");
            definition.Parameters = new ParameterSpecification(inputParameters, outputParameters, localParameters);
        }

        /// <summary>
        /// The query is deferred and captures currentIndex. On the first enumeration the indexes
        /// are 0, 1, 2, and so on in document order. Every later enumeration builds new objects and
        /// keeps counting from where the last one stopped.
        /// </summary>
        internal static IEnumerable<ParameterDefinition> ParseCommandParameterDefinition(XElement protocolElement, string elementName)
        {
            var currentIndex = 0;
            var result = from e in protocolElement.Elements(elementName)
                select new ParameterDefinition
                {
                    // Enumeration children become a name-to-int map; a duplicate enumeration name
                    // makes ToDictionary throw when the sequence is enumerated.
                    Index = currentIndex++,
                    Name = e.ExtractStringFromAttribute("slotName"),
                    ParameterType = elementName,
                    ValueType = ParameterSpecification.ComputeType(e.ExtractStringFromAttribute("valueType")),
                    Value = e.ExtractStringFromAttribute("value", false),
                    Enumerations = e.Elements("enumeration").Select(en => new
                    {
                        name = en.ExtractStringFromAttribute("name"),
                        value = en.ExtractIntAllowHexValueFromAttribute("value")
                    }).ToDictionary(enumeration => enumeration.name, enumeration => enumeration.value),
                    Metadata = e.ExtractStringFromAttribute("metadata", false)
                };

            return result;
        }

        /// <summary>
        /// An Encoder is created only when there is an encoder child. firstStep is read the same
        /// way as nextStep on steps.
        /// </summary>
        internal static void ParseEncoder(XElement protocolElement, CommandDefinition commandDefinition)
        {
            var encoderElement = protocolElement.Element("encoder");
            if (encoderElement == null)
            {
                return;
            }

            var commands = ParseCommandSteps(encoderElement);
            var firstStep = encoderElement.ExtractStringFromAttribute("firstStep", false);

            commandDefinition.Encoder = new Encoder(commandDefinition, commands, firstStep);
        }

        /// <summary>
        /// Shared by commands and events; without a decoder child, Decoder is left unset.
        /// </summary>
        internal static void ParseDecoder(XElement protocolElement, BaseDefinition definition)
        {
            var decoderElement = protocolElement.Element("decoder");
            if (decoderElement == null)
            {
                return;
            }

            var commands = ParseCommandSteps(decoderElement);
            var firstStep = decoderElement.ExtractStringFromAttribute("firstStep", false);

            definition.Decoder = new Decoder(definition, commands, firstStep);
        }

        /// <summary>
        /// One step element can yield up to three Step objects, one for each of value, sourceSlot
        /// and action that is present, added in that order. All of them share the same stepName,
        /// nextStep, targetSlot and separately parsed arguments. A step with none of the three
        /// yields nothing.
        /// </summary>
        private protected static List<Step> ParseCommandSteps(XElement stepElementRoot)
        {
            var result = new List<Step>();
            var steps = stepElementRoot.Elements("step");
            foreach (var step in steps)
            {
                var value = step.ExtractStringFromAttribute("value", false);
                var sourceSlot = step.ExtractStringFromAttribute("sourceSlot", false);
                var action = step.ExtractStringFromAttribute("action", false);
                if (value != null)
                {
                    var stepValue = new StepAssignValue();
                    // valueType must be exactly "Int", "Boolean" or "Binary"; any other value, or
                    // a missing valueType, throws InvalidOperationException.
                    switch (step.ExtractStringFromAttribute("valueType", false))
                    {
                        case "Int":
                            stepValue.Value = step.ExtractIntAllowHexValueFromAttribute("value");
                            break;
                        case "Boolean":
                            stepValue.Value = step.ExtractBoolFromAttribute("value");
                            break;
                        case "Binary":
                            stepValue.Value = step.ExtractBinaryFromAttribute("value");
                            break;
                        default:
                            throw new InvalidOperationException("case not supported");
                    }

                    stepValue.Name = step.ExtractStringFromAttribute("stepName");
                    stepValue.NextStep = step.ExtractStringFromAttribute("nextStep", false);
                    stepValue.TargetSlot = step.ExtractStringFromAttribute("targetSlot", false);
                    stepValue.Arguments = ParseCommandStepArguments(step);
                    result.Add(stepValue);
                }

                if (sourceSlot != null)
                {
                    var stepSlot = new StepAssignSource();
                    stepSlot.Name = step.ExtractStringFromAttribute("stepName");
                    stepSlot.NextStep = step.ExtractStringFromAttribute("nextStep", false);
                    stepSlot.SourceSlot = sourceSlot;
                    stepSlot.TargetSlot = step.ExtractStringFromAttribute("targetSlot", false);
                    stepSlot.Arguments = ParseCommandStepArguments(step);
                    result.Add(stepSlot);
                }

                if (action != null)
                {
                    var stepAction = new StepAction();
                    stepAction.Name = step.ExtractStringFromAttribute("stepName");
                    stepAction.NextStep = step.ExtractStringFromAttribute("nextStep", false);
                    stepAction.Action = step.ExtractStringFromAttribute("action", false);
                    stepAction.TargetSlot = step.ExtractStringFromAttribute("targetSlot", false);
                    stepAction.Arguments = ParseCommandStepArguments(step);
                    result.Add(stepAction);
                }
            }

            return result;
        }

        /// <summary>
        /// Works like the step parsing, but uses IsNullOrWhiteSpace, so empty or blank attributes
        /// are skipped rather than used. An action argument recurses into its own argument
        /// children, which makes arguments a tree.
        /// </summary>
        internal static IEnumerable<IStepArgument> ParseCommandStepArguments(XElement stepElement)
        {
            var result = new List<IStepArgument>();
            var arguments = stepElement.Elements("argument");
            foreach (var argument in arguments)
            {
                var value = argument.ExtractStringFromAttribute("value", false);
                var action = argument.ExtractStringFromAttribute("action", false);
                var sourceSlot = argument.ExtractStringFromAttribute("sourceSlot", false);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    var assign = new StepValueArgument();
                    switch (argument.ExtractStringFromAttribute("valueType", false))
                    {
                        case "Int":
                            assign.Value = argument.ExtractIntAllowHexValueFromAttribute("value");
                            break;
                        case "Boolean":
                            assign.Value = argument.ExtractBoolFromAttribute("value");
                            break;
                        case "Binary":
                            assign.Value = argument.ExtractBinaryFromAttribute("value");
                            break;
                        default:
                            throw new InvalidOperationException("case not supported");
                    }

                    result.Add(assign);
                }

                if (!string.IsNullOrWhiteSpace(sourceSlot))
                {
                    result.Add(new StepSourceArgument { SourceSlot = sourceSlot });
                }

                if (!string.IsNullOrWhiteSpace(action))
                {
                    result.Add(new StepActionArgument() { Action = action, Arguments = ParseCommandStepArguments(argument) });
                }
            }

            return result;
        }

        /// <summary>
        /// True unless the full command name starts with one of the factory's prefixes.
        /// </summary>
        private static bool RequireTransaction(string commandName)
        {
            return !HICommandWithoutTransactionValidators.Any(v => v.IsWithoutTransaction(commandName));
        }
    }
}
