/*
 * Throws ArgumentNullException carrying the given parameter name when the value is null; otherwise
 * does nothing.
 */
namespace GALMERIA.Security.Hmac.Core.Helpers
{
    using System;

    public static class Validate
    {
        public static void ArgumentIsNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
