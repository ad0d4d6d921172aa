/*
 * Holds the code, message and domain reported for a peripheral operation, and derives IsSuccess
 * from the code and domain.
 */
namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers
{
    public class PeripheralError : IPeripheralError
    {
        public PeripheralError(int code, string message, ErrorDomain errorDomain)
        {
            Code = code;
            Message = message;
            ErrorDomain = errorDomain;
        }
        
        public int Code { get; }
        
        public string Message { get; }
        
        public ErrorDomain ErrorDomain { get; }

        /// <summary>
        /// Success requires the CBAttError domain together with code 0. For example, code 0 in any
        /// other domain yields false, and so does code 3 in CBAttError.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                if (ErrorDomain == ErrorDomain.CBAttError && Code == 0)
                    return true;
                else
                    return false;
            }
        }
    }
}
