/*
 * Renders variables as text, one line per variable, in the form "Variable Path: p, PrimValue:
 * [...]". Each Convert call builds a new instance, so its StringBuilder is never shared between
 * calls. A variable's rank, taken from its Dimensions, selects scalar, vector or row rendering.
 * Numbers use the invariant culture. A failure inside one variable is logged, and the variables
 * after it are still rendered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Converts an <see cref="IVariable"/> to string.
/// </summary>
internal class VariableToStringConverter
{
    private readonly ILogger? logger;
    private readonly StringBuilder stringBuilder;

    private const string ValuesSeparator = ", ";
    private const char VectorOpen = '[';
    private const char VectorClose = ']';

    /// <summary>
    /// Converts an <see cref="IVariable"/> to string.
    /// </summary>
    /// <param name="logger">The logger instance to use.</param>
    /// <param name="variables">The collection of variables as hardware Ids to convert to string.</param>
    /// <returns>The string representation of the collection.</returns>
    internal static string Convert(ILogger? logger, IEnumerable<IVariable> variables)
    {
        return new VariableToStringConverter(logger).VariablesToString(variables);
    }

    private VariableToStringConverter(ILogger? logger)
    {
        stringBuilder = new StringBuilder();
        this.logger = logger;
    }

    private string VariablesToString(IEnumerable<IVariable> variables)
    {
        // True only before the first variable, so line breaks go between entries and none is added
        // at the end.
        bool noLineBreakRequired = true;
        foreach (var variable in variables)
        {
            if (noLineBreakRequired == false)
            {
                stringBuilder.AppendLine();
            }
            VariableToString(variable);
            noLineBreakRequired = false;
        }

        return stringBuilder.ToString();
    }

    private void VariableToString(IVariable variable)
    {
        // A null entry still takes its own line, so the line count always matches the number of
        // entries.
        if (variable is null)
        {
            stringBuilder.Append("variable is null");
            return;
        }

        // Text appended before an exception stays in the builder. The next variable starts on a
        // new line after that partial text.
        try
        {
            // Null Dimensions count as rank 0. For example, Dimensions {2, 3} gives rank 2, which
            // renders as "[[a, b, c], [d, e, f]]".
            int rank = variable.Dimensions?.Length ?? 0;

            stringBuilder.Append("Variable Path: ");
            stringBuilder.Append(variable.Path);
            stringBuilder.Append(", PrimValue: ");
            switch (rank)
            {
                case 0:
                    ScalarToString(variable);
                    break;

                case 1:
                    VectorToString(variable);
                    break;

                case 2:
                    RowsToString(variable);
                    break;

                default:
                    stringBuilder.Append("The rank of variable.Dimensions is not supported.");
                    break;
            }
        }
        catch (Exception exception)
        {
            logger?.Warn("An exception occured in logging", exception);
        }
    }

    private void ScalarToString(IVariable variable)
    {
        stringBuilder.Append(VectorOpen);
        // A scalar without a value renders as "[]".
        if (variable.HasValue())
        {
            stringBuilder.Append(variable.ToPrimValue(Array.Empty<int>()).ToString(CultureInfo.InvariantCulture));
        }
        stringBuilder.Append(VectorClose);
    }

    private void VectorToString(IVariable variable)
    {
        int rows = variable.Dimensions![0];

        stringBuilder.Append(VectorOpen);
        for (int j = 0; j < rows; j++)
        {
            if (j > 0)
            {
                stringBuilder.Append(ValuesSeparator);
            }
            // A missing element leaves an empty slot between separators. For example, "[1, , 3]"
            // means element 1 has no value.
            if (variable.HasValue(j))
            {
                stringBuilder.Append(variable.ToPrimValue(j).ToString(CultureInfo.InvariantCulture));
            }
        }
        stringBuilder.Append(VectorClose);
    }

    private void RowsToString(IVariable variable)
    {
        int rows = variable.Dimensions![0];
        stringBuilder.Append(VectorOpen);
        for (int j = 0; j < rows; j++)
        {
            if (j > 0)
            {
                stringBuilder.Append(ValuesSeparator);
            }
            ColumnsToString(variable, j);
        }
        stringBuilder.Append(VectorClose);
    }

    private void ColumnsToString(IVariable variable, int row)
    {
        // The column count is read once for each row from the second dimension.
        int columns = variable.Dimensions![1];
        stringBuilder.Append(VectorOpen);
        for (int k = 0; k < columns; k++)
        {
            if (k > 0)
            {
                stringBuilder.Append(ValuesSeparator);
            }
            if (variable.HasValue(row, k))
            {
                stringBuilder.Append(variable.ToPrimValue(row, k).ToString(CultureInfo.InvariantCulture));
            }
        }
        stringBuilder.Append(VectorClose);
    }
}
