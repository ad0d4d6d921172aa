/*
 * Checks the instrument's reported application state against fixed expected values as one link in
 * the validation handler chain. HandleAsync makes sure a shared result object exists, stores the
 * outcome code from VerifyAppState in it, and passes the request on to the next handler only when
 * that code is Success. On any other code it marks the result unsuccessful and throws
 * ArgumentException, which stops the chain. The state map must hold strings for the app type and
 * update status, an object array for the boot state and a boxed bool for the active-update flag.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.MpHal.HIConnectionManager.HIStateValidation
{
    public class AppStateValidationHandler : HIStateValidationHandlerBase<HIStateValidationArgs>
    {
        public override async Task HandleAsync(HIStateValidationArgs request)
        {
            // Earlier handlers in the chain may already have created the result, so an existing
            // one is kept and extended rather than replaced.
            request.ValidateHIStateResult = request.ValidateHIStateResult ?? new ValidateHIStateResult();
            var hiStateValidatedData = request.HIStateValidatedData.AppState;
            request.ValidateHIStateResult.AppState = VerifyAppState(hiStateValidatedData);
            if (request.ValidateHIStateResult.AppState != HIAppStateValidationResult.Success)
            {
                request.ValidateHIStateResult.Success = false;
                // Throwing is what stops the chain; HIStateValidationController catches
                // ArgumentException and copies this message into the result's ErrorMessage.
                throw new ArgumentException("AppState is not valid.");
            }
            await base.HandleAsync(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure decides the code, so a wrong app type
        /// is reported as AppTypeValidationFailed even when the boot state is also wrong.
        /// </summary>
        private HIAppStateValidationResult VerifyAppState(System.Collections.Generic.Dictionary<string, object> appState)
        {
            if (!CheckAppStateMatch(appState, "AppState.AppType", "Primary"))
            {
                return HIAppStateValidationResult.AppTypeValidationFailed;
            }

            if (!DoesBootStateMatch(appState))
            {
                return HIAppStateValidationResult.BootStateValidationFailed;
            }

            if (!CheckAppStateMatch(appState, "AppState.DFU.UpdateStatus", "None"))
            {
                return HIAppStateValidationResult.DfuUpdateStatusValidationFailed;
            }

            if (!DoesActiveUpdateMatch(appState))
            {
                return HIAppStateValidationResult.DfuActiveUpdateValidationFailed;
            }

            return HIAppStateValidationResult.Success;
        }

        private bool DoesActiveUpdateMatch(System.Collections.Generic.Dictionary<string, object> appState)
        {
            // A missing key leaves the value null, which counts as a failed check.
            appState.TryGetValue("AppState.DFU.ActiveUpdate", out object activeUpdateResult);
            if (activeUpdateResult != null)
            {
                // The value must be a boxed bool; false formats as "False" and matches, while true
                // formats as "True" and fails.
                var activeUpdateValue = $"{(bool)activeUpdateResult}";
                return DoesAppStateMatch(activeUpdateValue, "False");
            }
            return false;
        }

        private bool DoesBootStateMatch(System.Collections.Generic.Dictionary<string, object> appState)
        {
            appState.TryGetValue("AppState.Boot.State", out object appStateResult);
            // The boot state is an object array whose first element is read; a non-array value, an
            // empty array or a non-string first element gives null and fails.
            var bootStateValue = (appStateResult as object[])?.FirstOrDefault() as string;
            return DoesAppStateMatch(bootStateValue, "Completed");
        }

        /// <summary>
        /// Matching uses the invariant culture and ignores case, so "completed" matches
        /// "Completed"; a null or empty value never matches.
        /// </summary>
        private bool DoesAppStateMatch(string actualValue, string requiredValue) =>
            !string.IsNullOrEmpty(actualValue) && StringComparer.InvariantCultureIgnoreCase.Compare(actualValue, requiredValue) == 0;


        private bool CheckAppStateMatch(System.Collections.Generic.Dictionary<string, object> appState, string key, string requiredValue)
        {
            appState.TryGetValue(key, out object appStateResult);
            // A value that is not a string becomes null here and so fails the check.
            var stateValue = appStateResult as string;
            return DoesAppStateMatch(stateValue, requiredValue);
        }
    }
}
