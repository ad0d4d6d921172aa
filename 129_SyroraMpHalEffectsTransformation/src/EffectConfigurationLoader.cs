/*
 * Produces the default production effect selections for a platform described by HIID properties.
 * The first request per platform key reads the provider's default production XML and builds two
 * sequences. SelectionSetup variables become state selections. ContentSetup variables become
 * formula parameter sets, typed by the input specification of the effect from the factory. Both
 * sequences are cached, and later calls filter the cached result by effect name.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HearingInstrumentCore.Caching;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;

namespace Syrora.MpHal.EffectsTransformationEngine
{
    // IEffectConfigurationLoader is an interface for a specific effect configurations being load from a xml data.
    internal class EffectConfigurationLoader : IEffectConfigurationLoader
    {
        /// <summary>
        /// Separator between neighbouring complex pairs once the outer brackets are trimmed.
        /// </summary>
        private static readonly string[] paramSplit = new string[] { "],[" };
        private readonly IEffectCollectionFactory effectCollectionFactory;
        
        // ITransformationModelProvider from injected from the referenced DEC, which is platform specific.
        private readonly ITransformationModelProvider transformationModelProvider;

        /// <summary>
        /// The cached values are deferred LINQ queries, not lists. The XML is queried again and
        /// parameters are parsed again each time the queries are enumerated, and lookup or parse
        /// errors surface on every call rather than once when the cache is filled.
        /// </summary>
        private readonly ConcurrentDictionary<IReadOnlyDictionary<string, object>, Tuple<IEnumerable<EffectSelectionState>, IEnumerable<EffectSelectionFormula>>> effectSelectionsCache = new ConcurrentDictionary<IReadOnlyDictionary<string, object>, Tuple<IEnumerable<EffectSelectionState>, IEnumerable<EffectSelectionFormula>>>(new HardwarePlatformKeyComparer());

        public EffectConfigurationLoader(ITransformationModelProvider transformationModelProvider, IEffectCollectionFactory effectCollectionFactory)
        {
            this.transformationModelProvider = transformationModelProvider;
            this.effectCollectionFactory = effectCollectionFactory;
        }

        // GetFactoryConfiguration returns the the Default Production effect selections based on the provided property data (as HIID properties).
        public EffectSelectionContainer GetFactoryConfigurationEffectSelection(IReadOnlyDictionary<string, object> hiidProperties, params string[] effectNames)
        {

            var effectEffectSelections = effectSelectionsCache.GetOrAdd(hiidProperties, GetEffectEffectSelections);
            var acc = new List<EffectSelection>();

            // An empty effectNames array keeps every effect; otherwise only exact, case-sensitive
            // name matches are kept.
            var effectSelections = effectEffectSelections.Item1
                   .Where(s => !effectNames.Any() || effectNames.Contains(s.EffectName));
            acc.AddRange(effectSelections);


            var effectSelectionFormulas = effectEffectSelections.Item2.Where(s => !effectNames.Any() || effectNames.Contains(s.EffectName));
            acc.AddRange(effectSelectionFormulas);

            var selections = new EffectSelectionContainer { EffectSelections = acc, HiidProperties = hiidProperties };

            return selections;
        }

        private Tuple<IEnumerable<EffectSelectionState>, IEnumerable<EffectSelectionFormula>> GetEffectEffectSelections(IReadOnlyDictionary<string, object> hiidProperties)
        {
            var defaultProductionEffects = transformationModelProvider.GetDefaultProductionEffectsConfiguration(hiidProperties);
            if (defaultProductionEffects == null)
            {
                // Returning empty selections caches them, so later calls for this platform get no
                // selections without asking the provider again.
                return new Tuple<IEnumerable<EffectSelectionState>, IEnumerable<EffectSelectionFormula>>(Enumerable.Empty<EffectSelectionState>(), Enumerable.Empty<EffectSelectionFormula>());
            }

            var effectCollection = effectCollectionFactory.Create(hiidProperties);
            var xDocument = new XDocument(defaultProductionEffects);

            // Extract selections
            var selections = xDocument.Descendants("SelectionSetup").SelectMany(s =>
            {
                // Link is read as 'scope.record'. A Link without a dot makes link[1] throw
                // IndexOutOfRangeException, and any parts after a second dot are ignored.
                var link = s.Attribute("Link").Value.Split('.');
                var scope = link[0];
                var scopeRecord = link[1];

                // Each Variable becomes one selection: its Link names the effect and its TextValue
                // names the selected state.
                return s.Descendants("Variable").Select(v => new
                {
                    EffectName = v.Attribute("Link").Value,
                    Scope = scope,
                    ScopeRecord = scopeRecord,
                    State = v.Attribute("TextValue").Value
                });
            });

            var formulas = xDocument.Descendants("ContentSetup").Select(s =>
            {
                // Here Link is read as 'effect.state', so 'A.B' looks up effect A and its state B.
                var link = s.Attribute("Link").Value.Split('.');
                var effectName = link[0];
                var stateName = link[1];


                var effectDefinition = effectCollection.GetEffect(effectName);


                // The state's Content, not its name, becomes State below, and the join compares it
                // with the TextValue of a selection.
                var state = effectDefinition.GetState(stateName);

                // Deferred: ParseParameterValue runs when the join's ToDictionary enumerates this
                // query, and a duplicate Link name there throws ArgumentException.
                var parameters = s.Descendants("Variable").Select(v => new
                {
                    Name = v.Attribute("Link").Value,
                    Value = ParseParameterValue(v, effectDefinition)

                });

                return new
                {
                    EffectName = effectName,
                    ScopeRecord = stateName,
                    State = state.Content,
                    Parameters = parameters
                };
            });



            var sels = selections.Select(s => new EffectSelectionState
            {
                EffectName = s.EffectName,
                ScopeRecord = s.ScopeRecord,
                State = s.State
            });

            // Pairs each content setup with every selection of the same effect whose selected text
            // equals the state's Content. ScopeRecord comes from the selection, so one content
            // setup yields one formula selection per matching selection, and one with no match
            // yields none.
            var formulasSelections = formulas.Join(sels,
                c => c.EffectName + c.State,
                s => s.EffectName + s.State,
                (c, s) =>
                    new EffectSelectionFormula
                    {
                        EffectName = c.EffectName,
                        ScopeRecord = s.ScopeRecord,
                        Parameters = c.Parameters.ToDictionary(p => p.Name, p => p.Value)
                    });
            return new Tuple<IEnumerable<EffectSelectionState>, IEnumerable<EffectSelectionFormula>>(sels, formulasSelections);
        }


        private static object ParseParameterValue(XElement parameterElement, Effect effectDefinition)
        {
            var parameterName = parameterElement.Attribute("Link")?.Value;
            string parameterValue;
            var parameterValueFixpt = parameterElement.Attribute("PrimValue");
            var parameterValueString = parameterElement.Attribute("TextValue");

            // PrimValue wins when both attributes are present; a Variable with neither is
            // rejected.
            if (parameterValueFixpt != null)
            {
                parameterValue = parameterValueFixpt.Value;
            }
            else if (parameterValueString != null)
            {
                parameterValue = parameterValueString.Value;
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(parameterElement));
            }

            EffectParameter effectParameter;
            // The parameter must be declared by Link name in the effect's FormulaInput, otherwise
            // ArgumentOutOfRangeException is thrown.
            if (!effectDefinition.FormulaInput.TryGetEffectParameter(parameterName, out effectParameter))
            {
                throw new ArgumentOutOfRangeException(nameof(parameterElement));
            }

            // Each case compares Type values for equality, so only the listed types are accepted
            // and every other type reaches default.
            switch (effectParameter.ValueType)
            {

                case var t when t == typeof(string):
                    return parameterValue;

                case var t when t == typeof(bool):
                    return ParseParameterValue<bool>(parameterValue);

                case var t when t == typeof(byte[]):
                    return ParseParameterValueList<byte>(parameterValue, effectParameter);

                case var t when t == typeof(double):
                    return ParseParameterValue<double>(parameterValue);

                case var t when t == typeof(double[]):
                    return ParseParameterValueList<double>(parameterValue, effectParameter);

                case var t when t == typeof(double[][]):
                    return ParseParameterValueMatrix<double>(parameterValue, effectParameter);

                case var t when t == typeof(int):
                    return ParseParameterValue<int>(parameterValue);

                case var t when t == typeof(int[]):
                    return ParseParameterValueList<int>(parameterValue, effectParameter);

                case var t when t == typeof(int[][]):
                    return ParseParameterValueMatrix<int>(parameterValue, effectParameter);

                case var t when t == typeof(Complex):
                    return ParseComplexValue(parameterValue);

                case var t when t == typeof(Complex[]):
                    return ParseComplexValueList(parameterValue, effectParameter);

                case var t when t == typeof(Complex[][]):
                    return ParseComplexValueMatrix(parameterValue, effectParameter);

                default:
                    throw new InvalidOperationException("Unhandled effect parameter type: " + effectParameter.ValueType?.ToString());
            }
        }

        private static Complex ParseComplexValue(string parameterValue)
        {
            // Accepts '[re,im]' or 're,im', so '[1.5,-2]' gives Complex(1.5, -2). Parts after the
            // second comma are ignored, and text with no comma throws IndexOutOfRangeException.
            var paramValues = parameterValue.TrimStart('[').TrimEnd(']').Split(',');
            var real = ParseParameterValue<double>(paramValues[0]);
            var imaginary = ParseParameterValue<double>(paramValues[1]);
            return new Complex(real, imaginary);
        }

        private static Complex[] ParseComplexValueList(string parameterValue, EffectParameter effectParameter)
        {
            // Spaces are removed first. '[[1,2],[3,4]]' trims to '1,2],[3,4', splits into '1,2'
            // and '3,4', and gives two values. The count must equal the single declared dimension.
            var result = parameterValue.Replace(" ", string.Empty).TrimStart('[').TrimEnd(']').Split(paramSplit, StringSplitOptions.RemoveEmptyEntries).Select(ParseComplexValue).ToArray();
            if (result.Length != effectParameter.Dimensions.Single())
            {
                throw new ArgumentException("Dimensions does not match");
            }
            return result;
        }

        private static Complex[][] ParseComplexValueMatrix(string parameterValue, EffectParameter effectParameter)
        {
            // For '[[[1,2],[3,4]],[[5,6],[7,8]]]', trimming gives '1,2],[3,4]],[[5,6],[7,8'. The
            // rows are marked with ';', split, trimmed again to '1,2],[3,4' and '5,6],[7,8', and
            // split into pairs, which gives two rows of two values.
            var result = parameterValue.Replace(" ", string.Empty).TrimStart('[').TrimEnd(']').Replace("]],[[", "]];[[").Split(';').Select(s => s.TrimStart('[').TrimEnd(']').Split(paramSplit, StringSplitOptions.RemoveEmptyEntries).Select(ParseComplexValue).ToArray()).ToArray();
            // Only the total element count is checked against the product of the dimensions, so
            // row lengths may differ as long as they add up.
            if ((result.Sum(s => s.Length)) != (int)effectParameter.Dimensions.Aggregate(1, (a, b) => a * b))
            {
                throw new ArgumentException("Dimensions does not match");
            }
            return result;
        }

        private static T ParseParameterValue<T>(string parameterValue)
        {
            // Uses invariant culture, so decimals need a dot; bool text must be true or false, in
            // any case.
            return (T)Convert.ChangeType(parameterValue, typeof(T), CultureInfo.InvariantCulture);
        }

        private static T[] ParseParameterValueList<T>(string parameterValue, EffectParameter effectParameter)
        {
            // '[1,2,3]' gives three values. Single throws InvalidOperationException unless exactly
            // one dimension is declared.
            var result = parameterValue.TrimStart('[').TrimEnd(']').Split(',').Select(ParseParameterValue<T>).ToArray();
            if (result.Length != effectParameter.Dimensions.Single())
            {
                throw new ArgumentException("Dimensions does not match");
            }
            return result;
        }

        private static T[][] ParseParameterValueMatrix<T>(string parameterValue, EffectParameter effectParameter)
        {
            // Strips every bracket and reads a flat row-major list. With Dimensions [2,3],
            // '[[1,2,3],[4,5,6]]' becomes 1 to 6 and fills rows [1,2,3] and [4,5,6]. Only the
            // count is checked, so how the text groups its brackets does not matter.
            var result = parameterValue.Replace("[", string.Empty).Replace("]", string.Empty).Split(',').Select(ParseParameterValue<T>).ToArray();
            if (result.Length != (int)effectParameter.Dimensions.Aggregate(1, (a, b) => a * b))
            {
                throw new ArgumentException("Dimensions does not match");
            }

            var matrix = new T[effectParameter.Dimensions[0]][];
            int i = 0;
            for (int n = 0; n < matrix.Length; n++)
            {
                matrix[n] = new T[effectParameter.Dimensions[1]];
                for (int c = 0; c < matrix[n].Length; c++)
                {
                    matrix[n][c] = result[i++];
                }
            }
            return matrix;
        }
    }
}
