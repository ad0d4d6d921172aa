using System;
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// Chooses a band table from the band count and the fitting-bands context string. Each call
    /// builds a new mapper through the stored delegates.
    /// </summary>
    public static class FrequencyMapperFactory
    {
        /// <summary>
        /// Mappers for the 16-band index based on the Base16 Common Bands
        /// </summary>
        private static readonly Dictionary<string, Func<IFrequencyToBandMapper>> Base16Mappers = new Dictionary<string, Func<IFrequencyToBandMapper>>
        {
            { "16", () => new FrequencyTo16BandsMapper() },
            { "14", () => new FrequencyTo14BandsMapper() },
            { "12", () => new FrequencyTo12BandsMapper() },
            { "10", () => new FrequencyTo10BandsMapper() },
            { "8", () => new FrequencyTo8BandsMapper() },
            { "3", () => new FrequencyTo3BandsMapper() },
        };

        /// <summary>
        /// Mappers for the 24-band index based on the Base24 Common Bands
        /// </summary>
        private static readonly Dictionary<string, Func<IFrequencyToBandMapper>> Base24Mappers = new Dictionary<string, Func<IFrequencyToBandMapper>>
        {
            { "Bands24base24.24", () => new FrequencyTo24BandsBase24Mapper() },
            { "Bands20base24.20", () => new FrequencyTo20BandsBase24Mapper() },
            { "Bands18base24.18", () => new FrequencyTo18BandsBase24Mapper() },
            { "Bands16base24.16", () => new FrequencyTo16BandsBase24Mapper() },
            { "Bands14base24.14", () => new FrequencyTo14BandsBase24Mapper() },
            { "Bands12base24.12", () => new FrequencyTo12BandsBase24Mapper() },
            { "Bands10base24.10", () => new FrequencyTo10BandsBase24Mapper() },
            { "Bands24base24.16", () => new FrequencyTo24BandsBase24MapperCollapsed() },
            { "Bands20base24.16", () => new FrequencyTo16BandsBase24Mapper() },
            { "Bands18base24.16", () => new FrequencyTo16BandsBase24Mapper() },
            { "3", () => new FrequencyTo3BandsBase24Mapper() },
        };

        /// <summary>
        /// Creates a frequency mapper based on the number of bands and the fitting bands context.
        /// A context containing "base24" selects the Base24 mappers, any other context the Base16 mappers.
        /// If the fitting bands context is not defined or no mapper matches, the default mapper is used.
        /// </summary>
        /// <param name="nrOfBands">The number of bands.</param>
        /// <param name="fittingBandContext">The fitting bands context.</param>
        /// <returns>The created frequency mapper.</returns>
        public static IFrequencyToBandMapper CreateMapper(int nrOfBands, string fittingBandContext)
        {
            // A null context skips both dictionaries and falls through to the logged default
            // mapper.
            if (fittingBandContext != null)
            {
                // The match is a case-sensitive substring test, so a context such as "Base24" is
                // treated as Base16.
                bool isBase16 = !fittingBandContext.Contains("base24");
                var mappers = isBase16 ? Base16Mappers : Base24Mappers;

                // Base16 keys are just the count, for example "12". Base24 keys combine context
                // and count, for example "Bands24base24.16". The only exception is 3 bands, which
                // uses "3" so that one mapper serves every base24 context.
                var key = isBase16 || IsCollapsedBands(nrOfBands) ? $"{nrOfBands}" : $"{fittingBandContext}.{nrOfBands}";

                // An unknown count or context pair, such as "Bands20base24.12", finds no key and
                // drops to the default mapper below.
                if (mappers.ContainsKey(key))
                {
                    return mappers[key]();
                }
            }

            // The warning is logged for every miss. Since the converter calls this on each
            // conversion, a miss repeats the warning on every conversion.
            typeof(FrequencyMapperFactory).Logger().Warn("No mapper found for {0} bands and fittingBandsContext {1}. Using default frequency mapper.", nrOfBands, fittingBandContext);
            return new DefaultMapper();
        }

        /// <summary>
        /// Band counts listed here bypass the context in the Base24 key. Adding a count also needs
        /// a matching plain-number key in Base24Mappers, or the lookup falls back to the default
        /// mapper.
        /// </summary>
        private static bool IsCollapsedBands(int nrOfBands)
        {
            // This is the only collapsed mapper we have for now.
            return nrOfBands == 3;
        }
    }
}
