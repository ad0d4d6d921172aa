using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    public static partial class InstrumentFeatures
    {
        /// <summary>
        /// A smart speaker module carries data when it reports its fitting level (the receiver the views show).
        /// </summary>
        public static bool HasSmartSpeakerModuleWithData(SmartSpeakerModuleData smartSpeakerModuleData)
        {
            return smartSpeakerModuleData != null && !string.IsNullOrEmpty(smartSpeakerModuleData.FittingLevel);
        }
    }
}
