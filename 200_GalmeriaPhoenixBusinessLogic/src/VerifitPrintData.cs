/*
 * Session data contract gathering Verifit print data. Instrument data, acoustic options, REM
 * features, measurement setups, RECDs and audiograms are each wrapped in Sideable, next to a flat
 * array of measurement results and a ToRemove flag. Every container member may be null under the
 * enabled nullable annotations. Copy builds a new Sideable for each non-null Sideable member,
 * walks the sides from StrictSides, and assigns either a copied value or a new array of copied
 * elements; null members stay null on the copy.
 */
using System;
// using Phoenix.BusinessLogic.MeasurementAidedVerification;
// using Phoenix.BusinessLogic.Sides;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
#nullable enable
        [DataDictionary(DataSensitivity = Sensitivity.NonPii, Type = "Data", Service = "Godzilla")]
        [System.Runtime.Serialization.DataContract, SessionDataContract]
        public class VerifitPrintData
        {
            [System.Runtime.Serialization.DataMember(Order = 10), DataDictionary(ValidFrom = "20.2")]
            public Sideable<InstrumentPrintData>? InstrumentData { get; set; }

            [System.Runtime.Serialization.DataMember(Order = 20), DataDictionary(ValidFrom = "20.2")]
            public Sideable<StringProperty[]>? AcousticOptions { get; set; }

            [System.Runtime.Serialization.DataMember(Order = 30), DataDictionary(ValidFrom = "20.2")]
            public Sideable<PrintRemFeature[]>? RemFeatures { get; set; }

            [System.Runtime.Serialization.DataMember(Order = 40), DataDictionary(ValidFrom = "20.2") ]
            public VerifitMeasurementResult[]? MeasurementResults { get; set; }

            [System.Runtime.Serialization.DataMember(Order = 50), DataDictionary(ValidFrom = "20.2")]
            public Sideable<VerifitMeasurementSetup>? MeasurementSetups { get; set; }

            [System.Runtime.Serialization.DataMember(Order = 60), DataDictionary(ValidFrom = "20.2")]
            public Sideable<VerifitRECD>? VerifitRECDs { get; set; }

            [System.Runtime.Serialization.DataMember(Order = 70), DataDictionary(ValidFrom = "20.2")]
            public Sideable<VerifitSpectrum[]>? Audiograms { get; set; }

            [System.Runtime.Serialization.DataMember(Order = 80), DataDictionary(ValidFrom = "20.2")]
            public bool ToRemove { get; set; }

            public VerifitPrintData Copy()
            {
                var verifitPrintData = new VerifitPrintData();

                // Single-value sides are copied with ?.Copy, so a side holding null is assigned
                // null instead of throwing.
                if (InstrumentData != null)
                {
                    verifitPrintData.InstrumentData = new Sideable<InstrumentPrintData>();
                    // Only the sides returned by StrictSides are carried into the copy.
                    foreach (var side in InstrumentData.StrictSides())
                    {
                        verifitPrintData.InstrumentData.Assign(side, InstrumentData.Value(side)?.Copy());
                    }
                }

                if (AcousticOptions != null)
                {
                    verifitPrintData.AcousticOptions = new Sideable<StringProperty[]>();
                    foreach (var side in AcousticOptions.StrictSides())
                    {
                        // Each side returned by StrictSides must hold a non-null array, since
                        // Length is read without a check.
                        var stringProperties = AcousticOptions.Value(side);
                        // The empty array is assigned first and filled afterwards through
                        // Value(side), so Value must hand back the stored array instance for the
                        // writes to land in the copy.
                        verifitPrintData.AcousticOptions.Assign(side, new StringProperty[stringProperties.Length]);

                        for(int key = 0; key < stringProperties.Length; key++)
                        {
                            verifitPrintData.AcousticOptions.Value(side)[key] = (StringProperty)stringProperties[key].Copy();
                        }
                    }
                }

                if (RemFeatures != null)
                {
                    verifitPrintData.RemFeatures = new Sideable<PrintRemFeature[]>();
                    foreach (var side in RemFeatures.StrictSides())
                    {
                        // Follows the same allocate, assign, then fill pattern as acoustic
                        // options, copying each element through PrintRemFeature.Copy.
                        var printRemFeatures = RemFeatures.Value(side);
                        verifitPrintData.RemFeatures.Assign(side, new PrintRemFeature[printRemFeatures.Length]);

                        for (int key = 0; key < printRemFeatures.Length; key++)
                        {
                            verifitPrintData.RemFeatures.Value(side)[key] = printRemFeatures[key].Copy();
                        }
                    }
                }

                if (MeasurementResults != null)
                {
                    // Measurement results are not wrapped in Sideable, so they are copied element
                    // by element with no loop over sides.
                    verifitPrintData.MeasurementResults = new VerifitMeasurementResult[MeasurementResults.Length];

                    for (int key = 0; key < MeasurementResults.Length; key++)
                    {

                        verifitPrintData.MeasurementResults[key] = MeasurementResults[key].Copy();
                    }
                }

                // Single-value Sideable copied side by side with ?.Copy, as for instrument data.
                if (MeasurementSetups != null)
                {
                    verifitPrintData.MeasurementSetups = new Sideable<VerifitMeasurementSetup>();
                    foreach (var side in MeasurementSetups.StrictSides())
                    {
                        verifitPrintData.MeasurementSetups.Assign(side, MeasurementSetups.Value(side)?.Copy());
                    }
                }

                // Same per-side ?.Copy pattern as for the measurement setups.
                if (VerifitRECDs != null)
                {
                    verifitPrintData.VerifitRECDs = new Sideable<VerifitRECD>();
                    foreach (var side in VerifitRECDs.StrictSides())
                    {
                        verifitPrintData.VerifitRECDs.Assign(side, VerifitRECDs.Value(side)?.Copy());
                    }
                }

                if(Audiograms != null)
                {
                    verifitPrintData.Audiograms = new Sideable<VerifitSpectrum[]>();
                    foreach(var side in Audiograms.StrictSides())
                    {
                        // The copied array is filled in a local before it is assigned, so no read
                        // back through Value is needed. The result is a new array per side.
                        var verifitSpectrum         = Audiograms.Value(side);
                        VerifitSpectrum[]? clonedVerifitSpectrum = new VerifitSpectrum[verifitSpectrum.Length];

                        for(int key=0; key<verifitSpectrum.Length; key++)
                        {
                            clonedVerifitSpectrum[key]         = verifitSpectrum[key].Copy();
                        }

                        verifitPrintData.Audiograms.Assign(side, clonedVerifitSpectrum);
                    }
                }

                // ToRemove is a bool, so it is copied by value.
                verifitPrintData.ToRemove = ToRemove;

                return verifitPrintData;
            }

        }


}
