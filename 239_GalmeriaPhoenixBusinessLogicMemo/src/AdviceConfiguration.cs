/*
 * Works out, for a fitting session, whether the persistent volume control setting exists and is
 * switched on, by asking the trimmer engine for the trimmers at the Core EndUserSettings
 * PersistentVolumeControlOnOff path. The instance is a singleton and GetAdviceConfiguration
 * returns itself. The two flags are therefore shared state, overwritten on each call and read
 * afterwards by AdviceParameterResolver.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    [Export(typeof(IAdviceConfiguration), IsSingleton = true)]
    public class AdviceConfiguration : IAdviceConfiguration
    {
        private readonly ISessionStorage sessionStorage;
        private readonly ITrimmerEngine trimmerEngine;

        [ImportingConstructor]
        public AdviceConfiguration(ISessionStorage sessionStorage, ITrimmerEngine trimmerEngine)
        {
            this.sessionStorage = sessionStorage;
            this.trimmerEngine = trimmerEngine;
        }

        public bool IsPersistentVcOn { get; set; }

        public bool HasPersistentVc { get; set; }

        public IAdviceConfiguration GetAdviceConfiguration(string fittingSessionId, StrictSide side)
        {
            var sessionData = sessionStorage.GetSessionForRead(fittingSessionId);

            ReadPersistentVcConfiguration(sessionData);

            return this;
        }

        private void ReadPersistentVcConfiguration(SessionData sessionData)
        {
            // Reset first so values from an earlier session never survive when no locator or
            // trimmer is found.
            IsPersistentVcOn = false;
            HasPersistentVc = false;
            var trimmerParameter = new TrimmerParameter(sessionData);
            var vcTrimmerAdviceId = TrimmerPathHelper.Create(SystemPart.Core, null, "EndUserSettings", "PersistentVolumeControlOnOff");
            var trimmerLocators = trimmerEngine.QueryTrimmerLocator(trimmerParameter, vcTrimmerAdviceId);

            if (trimmerLocators != null && trimmerLocators.Any())
            {
                var trimmers = trimmerEngine.GetTrimmers(trimmerParameter, trimmerLocators);

                if (trimmers != null)
                {
                    HasPersistentVc = true;
                    // Every trimmer must read "Enable"; an empty trimmer collection still gives
                    // true, because All over nothing is true.
                    IsPersistentVcOn = trimmers.All(trimmer => trimmer.Value == "Enable");
                }
            }
        }
    }
}
