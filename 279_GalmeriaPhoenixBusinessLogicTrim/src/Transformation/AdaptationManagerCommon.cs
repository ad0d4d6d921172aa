/*
 * Shared base for the adaptation manager transformations: a DoubleComparer built with 3 and a
 * helper that bumps the "SessionId" prod reg whenever a step setting changes.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    internal class AdaptationManagerCommon
    {
        protected static readonly DoubleComparer Comparer = new DoubleComparer(3);

        protected AdaptationManagerCommon()
        {
        }

        /// <summary>
        /// Resets the session id by increasing the prodreg "SessionId" by one.  
        /// </summary>
        /// <param name="arguments">arguments.</param>
        protected static void ResetSessionId(TrimmerTransformationArguments arguments)
        {
            var sessionId = arguments.GetProdReg<DoubleProdRegs>("SessionId");
            // The double is truncated before it is incremented, so 4.7 becomes 5; any result of 0
            // or less, such as -5 going to -4, is forced to 1, and the stored id is therefore at
            // least 1.
            var tempVal = (int)sessionId.Value;
            tempVal++;
            if (tempVal <= 0)
            {
                tempVal = 1;
            }

            sessionId.Value = tempVal;
        }
    }
}
