/*
 * Chooses the LED light type shown as a warning for an instrument, from whether its family name is
 * in a fixed set and from the requested blink length. GetWarningColor first returns None for a
 * missing key or family, then asks the nested LedColorHACK whether the family gets red; any family
 * outside the set gets green. Within each colour, LedBlinkingLength.Shorter selects the blinking
 * variant and any other length the steady one: RedLeftPressed for red, GreenSolid for green. The
 * set is static and private, built once and afterwards only queried through Contains.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI.Reports;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Provides support for lights.
    /// </summary>
    public static class LedLightSupport
    {
        /// <summary>
        /// Private nested holder for the red family set, so only code inside LedLightSupport can
        /// reach it.
        /// </summary>
        private static class LedColorHACK
        {
            /// <summary>
            /// Tests membership on key.Family.Name, so the caller must already have checked that
            /// Family is not null, as GetWarningColor does; a null Name just returns false from
            /// HashSet.Contains.
            /// </summary>
            public static bool IsLedRed(InstrumentKey key)
            {
                return familiesWithRedLed.Contains(key.Family.Name);
            }

            /// <summary>
            /// Uses the default ordinal string comparer, so a match needs the full family name with
            /// exact case; a name differing only by case or missing the prefix falls through to
            /// green. Adding a name here turns that family's warning red.
            /// </summary>
            private static readonly System.Collections.Generic.ISet<string> familiesWithRedLed = new System.Collections.Generic.HashSet<string>()
            {
                // Hw447
                "HIPC.InternalInstrumentModel.BelmerexNeptunePro",
                "HIPC.InternalInstrumentModel.KindNeptunePro",
                "HIPC.InternalInstrumentModel.MelsaLiaNeptunePro",
                "HIPC.InternalInstrumentModel.HhmNeptunePro",
                "HIPC.InternalInstrumentModel.AmpliConnectNeptunePro",
                "HIPC.InternalInstrumentModel.AmpliMiniNeptunePro",
                "HIPC.InternalInstrumentModel.BelmerexNeptune8",
                "HIPC.InternalInstrumentModel.KindNeptune8",
                "HIPC.InternalInstrumentModel.MelsaLiaNeptune8",
                "HIPC.InternalInstrumentModel.HhmNeptune8",
                "HIPC.InternalInstrumentModel.AmpliConnectNeptune8",
                "HIPC.InternalInstrumentModel.AmpliMiniNeptune8",
                "HIPC.InternalInstrumentModel.NhsNeptune8",
                "HIPC.InternalInstrumentModel.BelmerexNeptune6",
                "HIPC.InternalInstrumentModel.KindNeptune6",
                "HIPC.InternalInstrumentModel.MelsaLiaNeptune6",
                "HIPC.InternalInstrumentModel.HhmNeptune6",
                "HIPC.InternalInstrumentModel.AmpliConnectNeptune6",
                "HIPC.InternalInstrumentModel.AmpliMiniNeptune6",
                "HIPC.InternalInstrumentModel.BelmerexNeptune4",
                "HIPC.InternalInstrumentModel.KindNeptune4",
                "HIPC.InternalInstrumentModel.MelsaLiaNeptune4",
                "HIPC.InternalInstrumentModel.HhmNeptune4",
                "HIPC.InternalInstrumentModel.AmpliEasyNeptune4",
                "HIPC.InternalInstrumentModel.AmpliMiniNeptune4",
                "HIPC.InternalInstrumentModel.BelmerexNeptune2",
                "HIPC.InternalInstrumentModel.KindNeptune2",
                "HIPC.InternalInstrumentModel.MelsaLiaNeptune2",
                "HIPC.InternalInstrumentModel.HhmNeptune2",
                "HIPC.InternalInstrumentModel.AmpliEasyNeptune2",
                "HIPC.InternalInstrumentModel.AmpliMiniNeptune2",
                "HIPC.InternalInstrumentModel.BelmerexNeptuneS12",
                "HIPC.InternalInstrumentModel.HhmNeptuneS12",
                "HIPC.InternalInstrumentModel.KindNeptuneS12",
                "HIPC.InternalInstrumentModel.AmpliConnectNeptuneS12",
                "HIPC.InternalInstrumentModel.AmpliEnergyNeptuneS12",
                "HIPC.InternalInstrumentModel.BelmerexNeptuneS8",
                "HIPC.InternalInstrumentModel.HhmNeptuneS8",
                "HIPC.InternalInstrumentModel.KindNeptuneS8",
                "HIPC.InternalInstrumentModel.AmpliConnectNeptuneS8",
                "HIPC.InternalInstrumentModel.AmpliEnergyNeptuneS8",
                "HIPC.InternalInstrumentModel.BelmerexNeptuneS6",
                "HIPC.InternalInstrumentModel.HhmNeptuneS6",
                "HIPC.InternalInstrumentModel.KindNeptuneS6",
                "HIPC.InternalInstrumentModel.AmpliConnectNeptuneS6",
                "HIPC.InternalInstrumentModel.AmpliEnergyNeptuneS6",
                "HIPC.InternalInstrumentModel.BelmerexPediatricNeptuneS12",
                "HIPC.InternalInstrumentModel.HhmPediatricNeptuneS12",
                "HIPC.InternalInstrumentModel.KindPediatricNeptuneS12",
                "HIPC.InternalInstrumentModel.BelmerexPediatricNeptuneS6",
                "HIPC.InternalInstrumentModel.HhmPediatricNeptuneS6",

                // Hw449
                "HIPC.InternalInstrumentModel.ZentevikMermaid1",
                "HIPC.InternalInstrumentModel.ZentevikMermaid3",
                "HIPC.InternalInstrumentModel.ZentevikMermaidM",
                "HIPC.InternalInstrumentModel.ZentevikMermaidD",
                "HIPC.InternalInstrumentModel.ZentevikMermaidC",
                "HIPC.InternalInstrumentModel.ZentevikMermaidS9",
                "HIPC.InternalInstrumentModel.ZentevikMermaidS7",
                "HIPC.InternalInstrumentModel.ZentevikMermaidS5",
                "HIPC.InternalInstrumentModel.SonicMermaid1",
                "HIPC.InternalInstrumentModel.SonicMermaid3",
                "HIPC.InternalInstrumentModel.SonicMermaidM",
                "HIPC.InternalInstrumentModel.SonicMermaidD",
                "HIPC.InternalInstrumentModel.SonicMermaidC",
                "HIPC.InternalInstrumentModel.SonicMermaidS9",
                "HIPC.InternalInstrumentModel.SonicMermaidS7",
                "HIPC.InternalInstrumentModel.SonicMermaidS5",
                "HIPC.InternalInstrumentModel.BelverioMermaid1",
                "HIPC.InternalInstrumentModel.BelverioMermaid3",
                "HIPC.InternalInstrumentModel.BelverioMermaidM",
                "HIPC.InternalInstrumentModel.BelverioMermaidD",
                "HIPC.InternalInstrumentModel.BelverioMermaidC",
                "HIPC.InternalInstrumentModel.BelverioMermaidS9",
                "HIPC.InternalInstrumentModel.BelverioMermaidS7",
                "HIPC.InternalInstrumentModel.BelverioMermaidS5",
                "HIPC.InternalInstrumentModel.GplMermaid1",
                "HIPC.InternalInstrumentModel.GplMermaid3",
                "HIPC.InternalInstrumentModel.GplMermaidM",
                "HIPC.InternalInstrumentModel.GplMermaidD",
                "HIPC.InternalInstrumentModel.GplMermaidC",
                "HIPC.InternalInstrumentModel.GplMermaidS9",
                "HIPC.InternalInstrumentModel.GplMermaidS7",
                "HIPC.InternalInstrumentModel.GplMermaidS5",

                // EAF-19246
                "HIPC.InternalInstrumentModel.RalvatiaSignatureMermaidM"
            };
        };

        /// <summary>
        /// The result depends only on set membership and on whether blinkLength equals Shorter.
        /// Example: a listed family with Shorter gives RedBlinking and with any other length
        /// RedLeftPressed; an unlisted family gives GreenBlinking or GreenSolid in the same two
        /// cases.
        /// </summary>
        public static LedLightType GetWarningColor( InstrumentKey key, LedBlinkingLength blinkLength)
        {
            // Guards the Family.Name lookup below, which would throw a NullReferenceException on a
            // null key or family; such incomplete keys get no light instead of an exception.
            if (key==null || key.Family == null)
            {
                return LedLightType.None;
            }
            // The red test comes before the green branches, so a listed family never reaches a
            // green result.
            if (LedColorHACK.IsLedRed(key)) 
            {
                // Only Shorter is tested here; every other LedBlinkingLength value gets the steady
                // red type.
                if (blinkLength == LedBlinkingLength.Shorter) 
                {
                    return LedLightType.RedBlinking;
                }
                //LED Strip Default Red
                return LedLightType.RedLeftPressed;
            }
            // Reached only for families outside the set; the same Shorter test picks blinking over
            // solid green.
            if (blinkLength == LedBlinkingLength.Shorter)
            {
                return LedLightType.GreenBlinking;
            }
            // Default for an unlisted family with any length other than Shorter.
            return LedLightType.GreenSolid;
        }
    }
}
