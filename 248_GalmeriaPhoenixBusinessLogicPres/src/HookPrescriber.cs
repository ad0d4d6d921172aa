/*
 * Prescribes the hook for one instrument: no hook unless its style category is BTE, then a damped
 * or undamped hook chosen by generation and power level.
 */
using Syrora.MpConfig;
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IHookPrescriber), IsSingleton = true)]
    internal class HookPrescriber : IHookPrescriber
    {
        private readonly IPowerCategoryProvider powerCategoryProvider;
        private readonly IQueryHipcModel hipcModel;

        [ImportingConstructor]
        public HookPrescriber(IQueryHipcModel hipcModel, IPowerCategoryProvider powerCategoryProvider)
        {
            this.powerCategoryProvider = powerCategoryProvider;
            this.hipcModel = hipcModel;
        }

        public AcousticOption Prescribe(InstrumentSelectionData instrumentSelectionData)
        {
            var result = new AcousticOption()
            {
                AcousticType = AcousticType.Hook,
                Value = "HIPC.Hook.None"
            };

            if (instrumentSelectionData.InstrumentKey.StyleCategory() == "HIPC.StyleCategory.BTE")
            {
                // Generation 7.1 or later always gets the damped hook, whatever the power level.
                if (instrumentSelectionData.IsGenerationOrLater(new Version(7, 1)))
                {
                    result.Value = "HIPC.Hook.DampedHook";
                }
                else
                {
                    // Older BTEs get an undamped hook only in the 70–85 dB power category; every
                    // other category gets the damped hook.
                    result.Value = this.powerCategoryProvider.IsPowerCategory(instrumentSelectionData.InstrumentKey.GetLevel(this.hipcModel), PowerCategory.GreaterThan70dB_UpTo85dB) ? "HIPC.Hook.UndampedHook" : "HIPC.Hook.DampedHook";
                }
            }

            return result;
        }
    }
}
