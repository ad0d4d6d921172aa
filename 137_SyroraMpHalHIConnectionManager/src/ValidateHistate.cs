/*
 * Input and result types for ValidateHIStateAsync. The result's constructor sets Success to true,
 * and the nullable members stay null until set, so null is distinct from a false match.
 */
using System;

namespace Syrora.MpHal.HIConnectionManager
{
    public class ValidateHIStateArgs
    {
        public string SoftwareRevisionString { get; set; }
        public Guid FittingId { get; set; }
        public Version HiidVersion { get; set; }
        public string SerialNumber { get; set; }
        public ReconnectType ReconnectType { get; set; }
    }
 
    public class ValidateHIStateResult
    {
        public ValidateHIStateResult()
        {
            Success = true;
        }

        public bool Success { get; set; }
        public bool? SoftwareRevisionStringMatch { get; set; }
        /// <summary>
        /// Uses HIAppStateValidationResult, where Ready is 0 and Success is 200.
        /// </summary>
        public HIAppStateValidationResult? AppState { get; set; }
        public bool? FittingIdMatch { get; set; }
        public bool? IncompleteRemoteFitting { get; set; }
        public string ErrorMessage { get; set; }
    }
}
