/*
 * Builds an in-memory index of effects, keyed by name, from two XML documents. Load must parse the
 * interface document first, because the transformations pass looks up effects and states that the
 * interface pass created. The interface pass creates each effect with its states and optional
 * input parameters. The transformations pass then attaches register regions to states and formula
 * sequences to effects. Lookups read the dictionary directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    internal class EffectCollection
    {
        /// <summary>
        /// Keyed by EffectName, so a duplicate effect name in the interface document makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        private readonly Dictionary<string, Effect> effects = new Dictionary<string, Effect>();

        public void Load(XDocument effectInterface, XDocument effectsTransformations)
        {
            ParseEffectsInterface(effectInterface);
            ParseEffectTransformations(effectsTransformations);
        }

        public Effect GetEffect(string effectName)
        {
            // The indexer throws KeyNotFoundException for an unknown name rather than returning
            // null.
            var effect = effects[effectName];
            return effect;
        }

        public IEnumerable<Effect> GetEffects()
        {
            return effects.Values;
        }

        private void ParseEffectsInterface(XDocument effectInterface)
        {
            // Parse effects
            foreach (var effectElement in effectInterface.Descendants("Effect"))
            {
                var effect = new Effect();

                // Attribute(...).Value throws NullReferenceException when Name or Scope is
                // missing, so both attributes are required.
                effect.EffectName = effectElement.Attribute("Name").Value;
                effect.EffectScope = effectElement.Attribute("Scope").Value;

                // Descendants finds State elements at any depth under the effect, not only direct
                // children.
                foreach (var stateElement in effectElement.Descendants("State"))
                {
                    var state = new EffectState
                    {
                        Name = stateElement.Attribute("Name").Value,
                        Content = stateElement.Attribute("Content").Value,
                        Selection = stateElement.Attribute("Selection").Value
                    };
                    effect.States.Add(state);
                }

                // Element returns only a direct Parameters child. Without one, FormulaInput stays
                // null, and the content pass below rejects any content frame for that effect.
                var parametersElement = effectElement.Element("Parameters");
                if (parametersElement != null)
                {
                    effect.FormulaInput = ParameterSpecification.CreateEffectParameterSpecification(parametersElement, "Parameter");
                }

                // Add this effect to effect collection
                effects.Add(effect.EffectName, effect);
            }
        }

        private void ParseEffectTransformations(XDocument effectsTransformations)
        {
            foreach (var transformationElement in effectsTransformations.Descendants("SelectionTransformationFrame"))
            {
                var effectName = transformationElement.Attribute("Link").Value;
                // A transformation frame linked to an effect that is absent from the interface
                // document fails here with KeyNotFoundException.
                var effect = effects[effectName];

                foreach (var decisionElement in transformationElement.Descendants("Decision"))
                {
                    var stateName = decisionElement.Attribute("TextValue").Value;
                    // Single needs exactly one state named by TextValue; none or several throw
                    // InvalidOperationException.
                    var state = effect.States.Single(s => s.Name == stateName);

                    foreach (var variableElement in decisionElement.Descendants("Variable"))
                    {
                        // Convert.ToInt32 reads PrimValue with invariant culture and throws
                        // FormatException on text that is not an integer.
                        var region = new RegionDefinition()
                        {
                            Name = variableElement.Attribute("RegionInstance").Value,
                            Control = variableElement.Attribute("Register").Value,
                            Number = Convert.ToInt32(variableElement.Attribute("PrimValue").Value, CultureInfo.InvariantCulture),
                        };
                        state.Regions.Add(region);
                    }
                }
            }

            foreach (var transformationElement in effectsTransformations.Descendants("ContentTransformationFrame"))
            {
                var effectName = transformationElement.Attribute("Link").Value;
                var effect = effects[effectName];
                // Content frames need input parameters, because every sequence's parameter list
                // starts from FormulaInput.
                if (effect.FormulaInput == null || effect.FormulaInput.IsEmpty())
                {
                    throw new System.InvalidOperationException("No formula input defined: " + effectName);
                }

                foreach (var sequenceElement in transformationElement.Descendants("Sequence"))
                {
                    var effectFormulaSequence = new FormulaSequence();
                    // The list grows as the loop runs: it starts with the effect input and gains
                    // each function's output. Each function's input specification is therefore
                    // built with the effect input and the outputs of earlier functions in the same
                    // sequence available.
                    List<ParameterSpecification> parameterSpecifications = new List<ParameterSpecification> { effect.FormulaInput };
                    foreach (var formulaElement in sequenceElement.Descendants("Function"))
                    {
                        var formulaName = formulaElement.Attribute("Name").Value;
                        // DataflowName is optional and is null when the attribute is absent.
                        var dataflowName = formulaElement.Attribute("DataflowName")?.Value;
                        var formulaInput = ParameterSpecification.CreateFormulaInputParameterSpecification(parameterSpecifications, formulaElement.Element("Inputs"), "Input");
                        var formulaOutput = ParameterSpecification.CreateEffectParameterSpecification(formulaElement.Element("Outputs"), "Output");
                        EffectFormula formula = new EffectFormula(dataflowName, formulaName, formulaInput, formulaOutput);
                        parameterSpecifications.Add(formula.FormulaOutput);

                        effectFormulaSequence.Formulas.Add(formula);
                    }

                    // The sequence output is built from the Variables element and the sequence's
                    // required Region attribute.
                    effectFormulaSequence.Output = ParameterSpecification.CreateEffectOutputParameterSpecification(sequenceElement.Element("Variables"), sequenceElement.Attribute("Region").Value);
                    effect.FormulaSequences.Add(effectFormulaSequence);
                }
            }
        }
    }
}
