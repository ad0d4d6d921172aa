using System;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    public static class IQueryConstantsModelExtensions
    {
        /// <summary>
        /// Try and get first existing constant
        /// </summary>
        /// <typeparam name="T">Type of constant value</typeparam>
        /// <param name="constantsModel">Constant model</param>
        /// <param name="instrumentId">ID of the hearing instrument</param>
        /// <param name="constantNames">List of constant to search for</param>
        public static T GetFirstExistingConstant<T>(this IQueryConstantsModel constantsModel, HipcConfiguration instrumentId, params string[] constantNames)
        {
            // Names are tried in the given order and the first one found wins, so list preferred
            // names before fallbacks.
            foreach (var constantName in constantNames)
            {
                if (constantsModel.TryGetConstant(constantName, instrumentId.ToHearingDeviceConfiguration(), out T value))
                {
                    return value;
                }
            }
            // Reached when no name matches, including when no names are passed at all; the message
            // lists every name tried.
            throw new ArgumentException("The given constant name(s) where not found in the constants model! [" + string.Join(", ", constantNames) + "]");
        }
    }
}
