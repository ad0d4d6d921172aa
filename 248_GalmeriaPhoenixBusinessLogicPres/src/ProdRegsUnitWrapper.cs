/*
 * Wraps a unit spec so prescribers can set property values by name and then emit a ProdRegsUnit.
 * The constructor builds one typed value holder per property spec, keyed by name and flagged as
 * not yet set. The indexer reads and writes through those holders and flags them as set on write.
 * ToProdRegsUnit then groups the holders by concrete type into four value arrays. The expected
 * order is: construct from a spec, assign through the indexer, then convert.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [DebuggerDisplay("Unit {unitName}: {ToString()}")]
    internal class ProdRegsUnitWrapper
    {
        private readonly string unitName;
        /// <summary>
        /// Keyed by property name. The flag records whether the property was ever assigned and is
        /// read only by ToString, not when the unit is emitted.
        /// </summary>
        private readonly IDictionary<string, (bool prodregValueCreated, ProdRegsValue value)> prodregsValues;

        public object? this[string prodRegName, bool isOptional = false]
        {
            get
            {
                // Unknown names read as null rather than throwing.
                if (prodregsValues.TryGetValue(prodRegName, out var prodRegsValue))
                {
                    return GetValue(prodRegsValue.value);
                }

                return null;
            }

            set
            {
                // Writes to names missing from the spec are ignored without error; for known names
                // the value is converted to the holder's type and the entry is flagged as created.
                if (prodregsValues.TryGetValue(prodRegName, out var prodRegsValue))
                {
                    SetValue(prodRegsValue.value, value);

                    // Mark as created
                    prodregsValues[prodRegsValue.value.Name] = (true, prodRegsValue.value);
                }
            }
        }

        public ProdRegsUnitWrapper(UnitSpec unitSpec)
        {
            int order = 0;

            unitName = unitSpec.Name;
            // ToDictionary throws if the spec lists two properties with the same name, and an
            // unhandled property type throws here from CreateValueProvider.
            prodregsValues = unitSpec.Properties.ToDictionary(
                propertySpec => propertySpec.Name,
                propertySpec => (prodregValueCreated: false, value: CreateValueProvider(propertySpec, order++)));
        }

        public ProdRegsUnit ToProdRegsUnit()
        {
            return new ProdRegsUnit
            {
                Name = this.unitName,
                StringValue = GetProdRegsValues<StringProdRegs>(),
                DoubleValue = GetProdRegsValues<DoubleProdRegs>(),
                VectorDouble = GetProdRegsValues<VectorDoubleProdRegs>(),
                MatrixDouble = GetProdRegsValues<MatrixDoubleProdRegs>()
            };
        }

        public T Value<T>(string propertyName)
        {
            // A name missing from the spec yields null, which ChangeType passes through as null
            // for reference types and rejects for value types such as double.
            return (T)Convert.ChangeType(this[propertyName, false], typeof(T));
        }

        public bool IsPropertySupported(string propertyName)
        {
            return prodregsValues.TryGetValue(propertyName, out _);
        }

        /// <summary>
        /// Convert.ChangeType turns an int 3 into 3.0 for a double holder or 1 into "1" for a
        /// string holder. Array values must already be the exact array type, since arrays are not
        /// IConvertible.
        /// </summary>
        private static void SetValue(ProdRegsValue prodRegsValue, object value)
        {
            switch (prodRegsValue)
            {
                case StringProdRegs stringPropertyValue:
                    stringPropertyValue.Value = (string)Convert.ChangeType(value, typeof(string));
                    break;

                case DoubleProdRegs doublePropertyValue:
                    doublePropertyValue.Value = (double)Convert.ChangeType(value, typeof(double));
                    break;

                case VectorDoubleProdRegs vectorDoublePropertyValue:
                    vectorDoublePropertyValue.Value = (double[])Convert.ChangeType(value, typeof(double[]));
                    break;

                case MatrixDoubleProdRegs matrixDoublePropertyValue:
                    matrixDoublePropertyValue.Value = (double[][])Convert.ChangeType(value, typeof(double[][]));
                    break;
            }
        }

        private static object GetValue(ProdRegsValue prodRegsValue)
        {
            switch (prodRegsValue)
            {
                case StringProdRegs stringPropertyValue:
                    return stringPropertyValue.Value;
                case DoubleProdRegs doublePropertyValue:
                    return doublePropertyValue.Value;
                case VectorDoubleProdRegs vectorDoublePropertyValue:
                    return vectorDoublePropertyValue.Value;
                case MatrixDoubleProdRegs matrixDoublePropertyValue:
                    return matrixDoublePropertyValue.Value;
                default:
                    throw new ArgumentException("Invalid prodregs type", nameof(prodRegsValue));
            }
        }

        /// <summary>
        /// OfType filters by concrete holder type, so each array holds only that kind. A type with
        /// no properties in the spec yields null instead of an empty array.
        /// </summary>
        private T[]? GetProdRegsValues<T>()
        {
            var values = this.prodregsValues.Values.Select(pv => pv.value).OfType<T>().ToArray();

            // NOTE: PRODREGS Units must have atleast one property ON even though Value is null
            if (!values.Any())
            {
                return null;
            }

            return values;
        }

        /// <summary>
        /// Integer and boolean spec types share the double and string holders, so an Int property
        /// is stored as a DoubleProdRegs and a Boolean as a StringProdRegs.
        /// </summary>
        private static ProdRegsValue CreateValueProvider(PropertySpec propertySpec, int order)
        {
            switch (propertySpec.Type)
            {
                case "Boolean":
                case "String":
                    return new StringProdRegs { Name = propertySpec.Name };

                case "Double":
                case "Int":
                    return new DoubleProdRegs { Name = propertySpec.Name };

                case "VectorInt":
                case "VectorDouble":
                    return new VectorDoubleProdRegs { Name = propertySpec.Name };

                case "MatrixInt":
                case "MatrixDouble":
                    return new MatrixDoubleProdRegs { Name = propertySpec.Name };

                default:
                    throw new ArgumentException($"Property type '{propertySpec.Type}' is not handled");
            }
        }

        /// <summary>
        /// Feeds the DebuggerDisplay. Properties never assigned through the indexer show as UNSET
        /// and arrays show only their type name. Any exception produces an empty string instead of
        /// propagating.
        /// </summary>
        public override string ToString()
        {
            try
            {
                List<string> propertyValues = new List<string>(this.prodregsValues.Values.Count());
                foreach (var value in this.prodregsValues.Values)
                {
                    switch (value.value)
                    {
                        case StringProdRegs stringValue:
                            propertyValues.Add($"[{stringValue.Name}: {(!value.prodregValueCreated ? "UNSET" : stringValue.Value)}]");
                            break;

                        case DoubleProdRegs doubleValue:
                            propertyValues.Add($"[{doubleValue.Name}: {(!value.prodregValueCreated ? "UNSET" : doubleValue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture))}]");
                            break;

                        case VectorDoubleProdRegs vectorDoubleValue:
                            propertyValues.Add($"[{vectorDoubleValue.Name}: {(!value.prodregValueCreated ? "UNSET" : "double[]")}]");
                            break;

                        case MatrixDoubleProdRegs matrixDoubleValue:
                            propertyValues.Add($"[{matrixDoubleValue.Name}: {(!value.prodregValueCreated ? "UNSET" : "double[][]")}]");
                            break;
                    }
                }

                return string.Join(" ", propertyValues);
            }
#pragma warning disable CS0168
            catch (Exception ex)
            {
            }
#pragma warning restore CS0168
            return string.Empty;
        }
    }
}
