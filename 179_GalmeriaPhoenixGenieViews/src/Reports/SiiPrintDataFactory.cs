/*
 * Builds one ear's SII table as ClientReportGridData. The table has three column headers (unaided,
 * pre, post), one row per input level and three cells per row. Each constructor fills one data
 * source, AutoFit sideable data or Verifit data, and leaves the other null, so Create adds rows
 * only from the source it was given. Cell values are rounded away from zero to whole numbers and
 * formatted with the supplied culture. A missing value becomes a not-applicable label key.
 */
using System;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI;
using AutoFitPrintData = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFitPrintData; // the print data 215's IAutoFitManager hands out, with its SII measurements (202 holds an older one)

namespace Galmeria.Phoenix.GenieViews.Reports
{
    public class SiiPrintDataFactory
    {
        private readonly string locale;
        /// <summary>
        /// Only one of these two is set, depending on which constructor ran.
        /// </summary>
        private readonly Sideable<AutoFitPrintData> autoFitPrintData;
        private readonly VerifitPrintData verifitPrintData;
        private readonly CultureInfo cultureInfo;

        public SiiPrintDataFactory(Sideable<AutoFitPrintData> printData, CultureInfo cultureInfo, string locale)
        {
            this.locale = locale;
            this.cultureInfo = cultureInfo;
            autoFitPrintData = printData;
        }

        public SiiPrintDataFactory(VerifitPrintData printData, CultureInfo cultureInfo, string locale)
        {
            this.locale = locale;
            this.cultureInfo = cultureInfo;
            verifitPrintData = printData;
        }

        public ClientReportGridData Create(StrictSide side)
        {
            var siiPrintData = new ClientReportGridData
            {
                LabelKey = "String.SiiTable.Title",
                Locale = locale,
                Headers = new HierarchicalUIData
                {
                    LabelKey = "String.SiiTable.MatrixHeader.Levels.Label",
                    Locale = locale
                }
            };
            // The header order must match the cell order that CreateSiiRow adds: unaided, pre,
            // post.
            siiPrintData.Headers.Items.Add(new UIDataItem
            {
                LabelKey = "String.SiiTable.ColumnHeader.Unaided.Label",
                Locale = locale
            });
            siiPrintData.Headers.Items.Add(new UIDataItem
            {
                LabelKey = "String.SiiTable.ColumnHeader.Pre.Label",
                Locale = locale
            });
            siiPrintData.Headers.Items.Add(new UIDataItem
            {
                LabelKey = "String.SiiTable.ColumnHeader.Post.Label",
                Locale = locale
            });

            if (autoFitPrintData != null)
            {
                CreateAutoFitRows(side, siiPrintData);
            }

            if (verifitPrintData != null)
            {
                CreateVerifitRows(side, siiPrintData);
            }
            return siiPrintData;
        }

        private void CreateAutoFitRows(StrictSide side, ClientReportGridData siiData)
        {
            // Rows follow the order Low, Normal, High; a level with no measurement adds no row.
            var lowSiiRow = CreateSiiRow(autoFitPrintData, side, "Low");
            if (lowSiiRow != null)
            {
                siiData.Items.Add(lowSiiRow);
            }

            var normalSiiRow = CreateSiiRow(autoFitPrintData, side, "Normal");
            if (normalSiiRow != null)
            {
                siiData.Items.Add(normalSiiRow);
            }

            var loudSiiRow = CreateSiiRow(autoFitPrintData, side, "High");
            if (loudSiiRow != null)
            {
                siiData.Items.Add(loudSiiRow);
            }
        }

        private void CreateVerifitRows(StrictSide side, ClientReportGridData siiData)
        {
            AddVerifitSoftLevel(side, siiData);
            AddVerifitAvgLevel(side, siiData);
            AddVerifitLoudLevel(side, siiData);
        }

        private void AddVerifitSoftLevel(StrictSide side, ClientReportGridData siiData)
        {
            // Tries Soft50 and then Soft55 and keeps only the first one found, so there is at most
            // one soft row. If both exist, only Soft50 appears.
            foreach (var levelKey in new[] { "Soft50", "Soft55" })
            {
                var siiRow = CreateSiiRow(verifitPrintData, side, levelKey);
                if (siiRow != null)
                {
                    siiData.Items.Add(siiRow);
                    break;
                }
            }
        }

        private void AddVerifitAvgLevel(StrictSide side, ClientReportGridData siiData)
        {
            var siiRow = CreateSiiRow(verifitPrintData, side, "Avg65");
            if (siiRow != null)
            {
                siiData.Items.Add(siiRow);
            }
        }

        private void AddVerifitLoudLevel(StrictSide side, ClientReportGridData siiData)
        {
            var siiRow = CreateSiiRow(verifitPrintData, side, "Loud75");
            if (siiRow != null)
            {
                siiData.Items.Add(siiRow);
            }
        }

        private HierarchicalUIData CreateSiiRow(Sideable<AutoFitPrintData> printData, StrictSide side, string inputLevel)
        {
            // Picks the side's data and then filters by side again and by level. A null
            // SiiMeasurements list yields no measurement and therefore no row.
            var siiMeasurement = printData.Value(side).SiiMeasurements?.FirstOrDefault(x => x.Side == side && x.Level == inputLevel);
            double? unaidedSiiValue = siiMeasurement?.Unaided;
            double? initialAidedSiiValue = siiMeasurement?.InitialAided;
            double? validationAidedSiiValue = siiMeasurement?.ValidationAided;
            // An AutoFit row is dropped only when all three values are missing; partial rows show
            // not-applicable in the empty cells.
            if (unaidedSiiValue == null && initialAidedSiiValue == null && validationAidedSiiValue == null)
            {
                return null;
            }

            // The row label comes from the measurement's LevelValue, not from the level key used
            // to find it.
            return CreateSiiRow(unaidedSiiValue, initialAidedSiiValue, validationAidedSiiValue, siiMeasurement.LevelValue.ToString());
        }

        private HierarchicalUIData CreateSiiRow(VerifitPrintData printData, StrictSide side, string inputLevel)
        {
            var measurementResult = printData.MeasurementResults.FirstOrDefault(result => result.Side == side && result.InputLevelKey == inputLevel);
            if (measurementResult == null)
            {
                return null;
            }

            // The unaided value comes from the system-unaided spectrum, falling back to the output
            // spectrum's value. Pre comes from the system-unaided aided SII and post from the
            // output aided SII.
            var unaidedSystemMeasurement = measurementResult.Measurements.FirstOrDefault(spectrum => spectrum.SpectrumType == VerifitSpectrumType.SystemUnaided);
            var outputMeasurement = measurementResult.Measurements.FirstOrDefault(spectrum => spectrum.SpectrumType == VerifitSpectrumType.Output);

            double? unaidedSiiValue = unaidedSystemMeasurement?.UnaidedSii ?? outputMeasurement?.UnaidedSii;
            double? prerescribeSiiValue = unaidedSystemMeasurement?.AidedSii;
            double? postrescribeSiiValue = outputMeasurement?.AidedSii;

            // A matching result with none of these spectra still yields a row of three
            // not-applicable cells. The row label uses the input key, for example
            // "String.SiiTable.RowHeader.Avg65.Label".
            return CreateSiiRow(unaidedSiiValue, prerescribeSiiValue, postrescribeSiiValue, inputLevel);
        }

        private HierarchicalUIData CreateSiiRow(double? unaidedValue, double? prerescribeSiiValue, double? postrescribeSiiValue, string levelValue)
        {
            var siiRow = new HierarchicalUIData
            {
                LabelKey = "String.SiiTable.RowHeader." + levelValue + ".Label",
                Locale = locale
            };
            siiRow.Items.Add(CreateSiiDataItem(unaidedValue));
            siiRow.Items.Add(CreateSiiDataItem(prerescribeSiiValue));
            siiRow.Items.Add(CreateSiiDataItem(postrescribeSiiValue));
            return siiRow;
        }

        private UIDataItem CreateSiiDataItem(double? value)
        {
            var result = new UIDataItem { Locale = locale };
            if (value != null)
            {
                // Examples: 42.5 gives 43, -42.5 gives -43, and 42.4 gives 42. The integer is then
                // formatted with the factory's culture.
                result.Label = ((int)Math.Round(value.Value, MidpointRounding.AwayFromZero)).ToString(cultureInfo);
            }
            else
            {
                result.LabelKey = "String.SiiTable.NotApplicable";
            }
            return result;
        }
    }
}
