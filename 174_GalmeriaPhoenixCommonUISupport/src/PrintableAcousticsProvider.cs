namespace Galmeria.Phoenix.CommonUI.Support
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;
    using Galmeria.Phoenix.BusinessLogic.AcousticsManager;

    #endregion

    /// <summary>
    /// The class providing Acoustic options to the IDAL printing component
    /// </summary>
    public static class PrintableAcousticsProvider
    {
        /// <summary>
        /// Gets the printable acoustic options.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <param name="isCustom">If set to <c>true</c> [is custom].</param>
        /// <returns>The enumerable of <see cref="AcousticOption"/></returns>
        public static IEnumerable<AcousticOption> GetPrintableAcousticOptions(IEnumerable<AcousticOption> options, bool isCustom)
        {
            // Setting options are not printed; of the others the first option of each type comes out, in input order.
            var filteredOptions = options.Where(o => o.AcousticType != AcousticType.Setting);
            var types = new List<AcousticType>();

            foreach (var option in filteredOptions)
            {
                var optionType = option.AcousticType;
                // Keeps the first option per type and drops later ones of the same type.
                if (types.Contains(optionType))
                {
                    continue;
                }

                types.Add(optionType);
                // With isCustom the value is copied into a new custom option; otherwise the input
                // object itself is returned.
                if (isCustom)
                {
                    yield return AcousticOption.CreateCustomAcousticOption(optionType, option.Value);
                }
                else
                {
                    yield return option;
                }
            }
        }
    }
}
