/*
 * Turns trimmer metadata into tooltip content, keyed by each possible trimmer value. A value with
 * one metadata number gets a formatted string in the current UI culture. A value with several
 * numbers gets a one-row matrix whose column headers come from GainTrimmerHelper and whose cells
 * hold those same formatted strings.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Accessories
{
    using System;
    using System.Globalization;

    public static class AccessoriesTooltipProvider
    {
        internal static IDictionary<string, object> GetTooltips(TrimmerMetaData metaData, string trimmerName)
        {
            // ToDictionary throws ArgumentException if two mappings share a PossibleValue. A
            // mapping with an empty Metadata array goes to the matrix branch and produces a matrix
            // with no cells.
            return metaData.TrimmerMetaDataMapping.ToDictionary(m => m.PossibleValue,
            m => m.Metadata.Length == 1
                ? CreateSimpleTooltip(m.Metadata[0], trimmerName)
                : CreateMatrixTooltip(m.Metadata, trimmerName));
        }

        private static object CreateSimpleTooltip(double value, string trimmerName)
        {
            return string.Format(CultureInfo.CurrentUICulture,
        @"String.Accessories.Tooltip.Format(Value)".GetString(), GainTrimmerHelper.ToDisplayValue(value, trimmerName)); // 171's helper is a plain static method
        
        }

        private static object CreateMatrixTooltip(double[] values, string trimmerName)
        
        {
            return new HeaderedMatrixData
            {
                RowHeaders = new UICollection<HeaderViewModel>(new[] { new HeaderViewModel() }),
                HideRowHeaders = true,
                ColumnHeaders =  new UICollection<HeaderViewModel>(GainTrimmerHelper.GetCollapsedColumnHeaders(values.Length)
                    .Select(columnHeaderName => new HeaderViewModel{Value = columnHeaderName})),
                Items = new UICollection<CellViewModel>(values.Select(value => new CellViewModel
                {
                    Value = CreateSimpleTooltip(value, trimmerName)
                }))
            };
        }
    }
}
