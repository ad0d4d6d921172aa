/*
 * Turns one REM feature id and its value into a display item with label and description keys. The
 * id is first mapped to a string id: two ids are renamed and the rest are kept as they are.
 * Noise-suppression ids then get keys from INoiseSuppressionSupport, while all other ids follow a
 * fixed String.RemSettings pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using System.Collections.Specialized;

namespace Galmeria.Phoenix.GenieViews.AutoFitReport
{
    public class AutoFitRemFeature : UIDataItem
    {
        /// <summary>
        /// StringDictionary keys are case-insensitive. Ids that are absent fall through unchanged
        /// in GetRemFeatureStringId.
        /// </summary>
        private static readonly StringDictionary RemFeatureIdToRemFeatureStringIdMapping = new StringDictionary
        {
            { "RemNoiseManagement","RemNoiseManagement" },
            { "RemBeamFormerPattern","RemBeamFormerPattern" },
            { "RemNoiseReductionAttenuationInSimple","RemNoiseReductionAttenuationInSimple" },
            { "RemNoiseReductionAttenuationInComplex","RemNoiseReductionAttenuationInComplex" },
            { "REMAntiFeedbackOn", "AntiFeedbackSystem" },
            { "BinauralFrequencyLoweringEnable", "FrequencyLowering" }
        };

        /// <summary>
        /// This HashSet uses the default case-sensitive comparer, unlike the dictionary lookup
        /// above.
        /// </summary>
        private static readonly HashSet<string> noiseSuppressionTrimmers = new HashSet<string>
        {
            "RemNoiseManagement", "RemBeamFormerPattern", "RemNoiseReductionAttenuationInSimple", "RemNoiseReductionAttenuationInComplex"
        };

        public AutoFitRemFeature(Lazy<INoiseSuppressionSupport> noiseSuppressionSupport,
            string id,
            string value,
            string locale)
        {
            string stringId = GetRemFeatureStringId(id);

            this.Id = id;

            // noiseSuppressionSupport.Value is resolved only for these four ids.
            if (noiseSuppressionTrimmers.Contains(id))
            {
                this.LabelKey = noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.RemSettings", stringId, "Header");
                this.DescriptionKey = noiseSuppressionSupport.Value.GetVariantBasedNoiseSuppressionLabelKey("String.RemSettings", stringId, value);
            }
            else
            {
                // For example, id "REMAntiFeedbackOn" with value "On" gives
                // "String.RemSettings.AntiFeedbackSystem.Label" and
                // "String.RemSettings.AntiFeedbackSystem.On".
                this.LabelKey = $"String.RemSettings.{stringId}.Label";
                this.DescriptionKey = $"String.RemSettings.{stringId}.{value}";
            }

            Locale = locale;
        }

        private static string GetRemFeatureStringId(string remFeatureId)
        {
            if (RemFeatureIdToRemFeatureStringIdMapping.ContainsKey(remFeatureId))
            {
                return RemFeatureIdToRemFeatureStringIdMapping[remFeatureId];
            }

            return remFeatureId;
        }
    }
}
