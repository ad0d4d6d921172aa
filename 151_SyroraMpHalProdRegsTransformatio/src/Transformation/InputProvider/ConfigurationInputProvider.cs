/*
 * Answers configuration-side lookups for transformation inputs from one HIPC configuration
 * dictionary, a transformation model provider and HIID data, all fixed at construction. Constants
 * and variants go to the model provider with the configuration as context. HIPC, HI and HIID
 * lookups read the configuration dictionary or the HIID property map directly. Variant and HI
 * answers are cut down to the text after their last dot. Each failed lookup ends in an exception
 * whose message shows the readable configuration or the HIID properties.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.InputProvider
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;

    using Syrora.MpHal.HardwareAbstractionInterfaces;
    using Syrora.MpHal.HearingInstrumentContracts;

    internal class ConfigurationInputProvider(ITransformationModelProvider transformationModelProvider, IReadOnlyDictionary<string, object> hipcConfiguration, HiidData hiidData)
    {
        private readonly ITransformationModelProvider transformationModelProvider = transformationModelProvider;
        private readonly IReadOnlyDictionary<string, object> hipcConfiguration = hipcConfiguration;
        private readonly HiidData hiidData = hiidData;

        /// <summary>
        /// Inputs are the already evaluated nested parameters of a constant link, keyed by input
        /// name.
        /// </summary>
        public object SelectConstant(string link, IReadOnlyDictionary<string, object> inputs)
        {
            // Only an empty map is replaced by the single ASTHI.AgeInMonths default; a non-empty
            // map is passed through as given, even if it lacks that key.
            if (inputs.Count == 0)
            {
                inputs = new ReadOnlyDictionary<string, object>(
                                                                  new Dictionary<string, object>
                                                                      {
                                                                          ["ASTHI.AgeInMonths"] = 1080,
                                                                      });
            }

            return this.transformationModelProvider.GetConstant<object>(link, this.hipcConfiguration, inputs);
        }

        /// <summary>
        /// Keeps only the last dot-separated segment of the variant, so a variant A.B.C returns C.
        /// Any failure from the model provider is rewrapped as InvalidOperationException with the
        /// configuration attached.
        /// </summary>
        public string SelectVariability(string variation)
        {
            try
            {
                return this.transformationModelProvider.GetVariant(this.hipcConfiguration, variation).Split('.').Last();
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Unable to look up Variant {variation} for HipcConfiguration {this.hipcConfiguration.ToReadableString()}", ex);
            }
        }

        /// <summary>
        /// Works like the single-argument overload but is scoped to a program template; PTM links
        /// call it once the current slot's template id is known.
        /// </summary>
        public string SelectVariability(string programTemplate, string variation)
        {
            try
            {
                return this.transformationModelProvider
                    .GetVariant(this.hipcConfiguration, programTemplate, variation)
                    .Split('.')
                    .Last();
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(
                    $"Unable to look up Program Variant {variation} for Template {programTemplate} and HipcConfiguration {this.hipcConfiguration.ToReadableString()}",
                    ex);
            }
        }

        /// <summary>
        /// The full link is used as the configuration key, so HIPC.X is looked up as HIPC.X and not
        /// as X. The link must contain at least one dot. A missing key and a non-string value both
        /// end in the same InvalidOperationException.
        /// </summary>
        public string SelectHipc(string hipcLink)
        {
            var hipcLinkSlits = hipcLink.Split('.').ToArray();
            if (hipcLinkSlits.Length < 2)
            {
                throw new ArgumentOutOfRangeException(
                    string.Format(CultureInfo.InvariantCulture, "hipcLink: {0}", hipcLink));
            }

            if (this.hipcConfiguration.ContainsKey(hipcLink))
            {
                if (this.hipcConfiguration[hipcLink] is string hipcValue)
                {
                    return hipcValue;
                }
            }

            throw new InvalidOperationException(
                $"Unable to look up hipc part {hipcLink} for HipcConfiguration {this.hipcConfiguration.ToReadableString()}");
        }

        public string SelectHi(string hiLink)
        {
            var hipcLinkSlits = hiLink.Split('.');
            if (hipcLinkSlits.Length < 2)
            {
                throw new ArgumentOutOfRangeException(
                    string.Format(CultureInfo.InvariantCulture, "Invalid hiLink: {0}", hiLink));
            }

            // Only the second segment selects the answer, so HI.FittedOnSide and
            // HI.FittedOnSide.More resolve alike.
            switch (hipcLinkSlits[1])
            {
                case "FittedOnSide":
                    // The fitted side is read from the HIID data under a fixed key, not from the
                    // configuration. Its value is cast to string, so a non-string value throws
                    // InvalidCastException.
                    if (!this.hiidData.Properties.TryGetValue(
                                                 "HIID.ApplicationStagingInfo.FittedSide",
                                                 out var value))
                    {
                        throw new InvalidOperationException(
                            $"Unable to look up HIID part {hipcLinkSlits[1]} and HipcConfiguration {this.hipcConfiguration.ToReadableString()}");
                    }

                    return ((string)value).Split('.').Last();

                default:
                    throw new InvalidOperationException(
                        $"Unable to look up HI part {hipcLinkSlits[1]} and HipcConfiguration {this.hipcConfiguration.ToReadableString()}");
            }
        }

        /// <summary>
        /// Unlike SelectHi, the link is used unchanged as the HIID property key and the value is
        /// returned whole. When the key is missing, the error lists every HIID property.
        /// </summary>
        public string SelectHiid(string hiLink)
        {
            if (!this.hiidData.Properties.TryGetValue(hiLink, out var value))
            {
                throw new InvalidOperationException(
                    $"HIID property not found: {hiLink} in HiidSelection {string.Join(Environment.NewLine, this.hiidData.Properties)}");
            }

            if (value is not string @string)
            {
                throw new InvalidOperationException(
                    $"Only able to handle strings for now. Found property was a {value?.GetType()}");
            }

            return @string;
        }
    }
}
