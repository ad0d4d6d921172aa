/*
 * Reads and writes memory-map variables in one of three forms, primitive, converted or enum,
 * choosing the accessor by the variable's rank. GetSetValues treats null or empty Dimensions as
 * rank 0 (a single value), rank 1 as a list and rank 2 as a table, and throws InvalidDataException
 * for anything higher. Each subclass fills the six hooks with the matching IVariable calls. Tables
 * are handed out as jagged arrays and converted back to multidimensional form on writes.
 */
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.MetaxRuntimeModel;
using System;
using System.Globalization;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal abstract class GetSetValues
    {
        internal object GetValue(IVariable variable)
        {
            // Example: Dimensions [4, 8] gives rank 2, so the variable is read as a table.
            var rank = variable.Dimensions == null ? 0 : variable.Dimensions.Length;
            return rank switch
            {
                0 => GetValueInternal(variable),
                1 => GetListInternal(variable),
                2 => GetTableInternal(variable),
                _ => throw new System.IO.InvalidDataException($"The rank is not supported."),
            };
        }

        protected abstract object GetValueInternal(IVariable variable);

        protected abstract object GetListInternal(IVariable variable);

        protected abstract object GetTableInternal(IVariable variable);

        internal void SetValue(IVariable variable, object value)
        {
            // Uses the same rank rule as GetValue, so a value that is read and written back takes
            // the matching path.
            var rank = variable.Dimensions == null ? 0 : variable.Dimensions.Length;
            if (rank == 0)
            {
                SetValueInternal(variable, value);
            }
            else
            {
                switch (rank)
                {
                    case 1:
                        SetListInternal(variable, value);
                        break;
                    case 2:
                        SetTableInternal(variable, value);
                        break;
                    default:
                        throw new System.IO.InvalidDataException($"The rank is not supported.");
                }
            }
        }

        protected abstract void SetValueInternal(IVariable variable, object value);
        protected abstract void SetListInternal(IVariable variable, object value);
        protected abstract void SetTableInternal(IVariable variable, object value);
    }

    /// <summary>
    /// Exchanges raw primitive numbers, and every write goes through double.
    /// </summary>
    internal class PrimitiveGetSetValues : GetSetValues
    {
        protected override object GetValueInternal(IVariable variable)
        {
            return variable.ToPrimValue();
        }

        protected override object GetListInternal(IVariable variable)
        {
            return variable.ToPrimList();
        }

        protected override object GetTableInternal(IVariable variable)
        {
            return variable.ToPrimTable().ToJaggedArray();
        }

        protected override void SetValueInternal(IVariable variable, object value)
        {
            variable.SetPrimValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }

        protected override void SetListInternal(IVariable variable, object value)
        {
            var primitiveArray = (Array)value;
            variable.SetPrimList(primitiveArray.ToDoubleArray());
        }

        protected override void SetTableInternal(IVariable variable, object value)
        {
            var primitiveArray = (Array)value;
            // A table arrives as an Array and is converted to multidimensional double form before
            // it is written.
            variable.SetPrimTable(primitiveArray.ToMultidimensionalDoubleArray());
        }
    }

    /// <summary>
    /// Mirrors the primitive variant but goes through the converted-value accessors.
    /// </summary>
    internal class ConvertedGetSetValues : GetSetValues
    {
        protected override object GetValueInternal(IVariable variable)
        {
            return variable.ToConvValue();
        }

        protected override object GetListInternal(IVariable variable)
        {
            return variable.ToConvList();
        }

        protected override object GetTableInternal(IVariable variable)
        {
            return variable.ToConvTable().ToJaggedArray();
        }

        protected override void SetValueInternal(IVariable variable, object value)
        {
            variable.SetConvValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }

        protected override void SetListInternal(IVariable variable, object value)
        {
            var primitiveArray = (Array)value;
            variable.SetConvList(primitiveArray.ToDoubleArray());
        }

        protected override void SetTableInternal(IVariable variable, object value)
        {
            var primitiveArray = (Array)value;
            variable.SetConvTable(primitiveArray.ToMultidimensionalDoubleArray());
        }
    }

    /// <summary>
    /// Exchanges enum values as strings. Writes expect a string, string[] or string[][] for ranks
    /// 0, 1 and 2, and any other type throws InvalidCastException.
    /// </summary>
    internal class EnumGetSetValues : GetSetValues
    {
        protected override object GetValueInternal(IVariable variable)
        {
            return variable.ToEnumValue();
        }

        protected override object GetListInternal(IVariable variable)
        {
            return variable.ToEnumList();
        }

        protected override object GetTableInternal(IVariable variable)
        {
            return variable.ToEnumTable().ToJaggedArray();
        }

        protected override void SetValueInternal(IVariable variable, object value)
        {
            variable.SetEnumValue((string)value);
        }

        protected override void SetListInternal(IVariable variable, object value)
        {
            variable.SetEnumList((string[])value);
        }

        protected override void SetTableInternal(IVariable variable, object value)
        {
            // The jagged string table is turned into a multidimensional array before it is
            // written.
            variable.SetEnumTable(((string[][])value).ToMultidimensionalArray());
        }
    }
}
