/*
 * Holds only compile-time string constants, internal to the assembly, for the probe tube placement
 * dialogs. Resource and graphic keys sit under R, dialog command names under Constants, and the
 * noise play/stop command ids with their label keys in the last two classes. Callers reference
 * nested class paths, so a misspelt key fails to compile instead of failing to look up.
 */
namespace Galmeria.Phoenix.GenieViews.VerifitAssistedProbeTubePlacement
{
    // The resource keys, command ids and label keys the probe tube placement dialogs read: each resource key is its class
    // path (R.String.Common.Command.Close.Label is "String.Common.Command.Close.Label"), each command id the id the
    // application registers under that name.
    internal static class R
    {
        internal static class String
        {
            internal static class Common
            {
                internal static class Command
                {
                    internal static class Close
                    {
                        internal const string Label = "String.Common.Command.Close.Label";
                    }
                }
            }

            internal static class VerifitAssistedProbeTubePlacement
            {
                internal static class NotAvailable
                {
                    internal const string Line1 = "String.VerifitAssistedProbeTubePlacement.NotAvailable.Line1";
                    internal const string Line2 = "String.VerifitAssistedProbeTubePlacement.NotAvailable.Line2";
                    internal const string Line3 = "String.VerifitAssistedProbeTubePlacement.NotAvailable.Line3";
                }

                internal static class Website
                {
                    internal const string Link = "String.VerifitAssistedProbeTubePlacement.Website.Link";
                }
            }
        }

        /// <summary>
        /// Graphic keys follow the same path rule as the string keys, rooted at "Graphic".
        /// </summary>
        internal static class Graphic
        {
            internal static class Common
            {
                internal const string Play = "Graphic.Common.Play";
                internal const string Stop = "Graphic.Common.Stop";
            }
        }
    }

    internal static class Constants
    {
        internal static class CommandCreateUiCommands
        {
            /// <summary>
            /// Close and Ok are plain literals, whereas OpenWebsite reuses the shared application
            /// constant, so it stays equal to that name.
            /// </summary>
            internal const string Close = "Close";
            internal const string Ok = "Ok";
            internal const string OpenWebsite = CommonUI.Support.ApplicationSharedCommandsNames.OpenWebsite;
        }
    }

    internal static class VerifitAssistedProbeTubePlacementConstants
    {
        /// <summary>
        /// nameof makes each id equal to its own member name, so renaming one of these constants
        /// also changes the command id string it carries.
        /// </summary>
        internal const string PlayNoiseLeft = nameof(PlayNoiseLeft);
        internal const string PlayNoiseRight = nameof(PlayNoiseRight);
        internal const string StopNoiseLeft = nameof(StopNoiseLeft);
        internal const string StopNoiseRight = nameof(StopNoiseRight);
        internal const string PlayNoiseLabelKey = "String.VerifitAssistedProbeTubePlacement.PlayNoise.Label";
        internal const string PlayNoiseRightLabelKey = "String.VerifitAssistedProbeTubePlacement.PlayNoiseRight.Label";
    }

    /// <summary>
    /// nameof again ties the command name to the constant's identifier.
    /// </summary>
    internal static class VerifitCommandConstants
    {
        // the command 179's Verifit configurator opens the communicating entertainment with
        internal const string OpenVerifitCommunicatingEntertainment = nameof(OpenVerifitCommunicatingEntertainment);
    }
}
