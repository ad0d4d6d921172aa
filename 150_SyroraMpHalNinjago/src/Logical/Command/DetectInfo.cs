/*
 * Defines the detect info command ids, the service id and default service version, and maps each
 * id to its HI command name.
 */
using System;


namespace Syrora.MpHal.Ninjago.Logical.Command
{
    public static class DetectInfo
    {
        public const int GetDetectInfo = 0x00;
        public const int GetVersion = 0x01;
        public const int GetSsmInfo = 0x02;
        public const int GetHIID = 0x03;
        public const int GetAppState = 0x04;

        public const uint ServiceID = 0x02000004;

        /// <summary>
        /// Returns version 1.0 and creates a new instance on each access.
        /// </summary>
        public static Version DefaultServiceVersion { get { return new Version(1, 0); } }

        public static string ToHiCommandName(int detectInfo)
        {
            switch (detectInfo)
            {
                case GetVersion:
                    return "detect_info.get_version";
                case GetHIID:
                    return "detect_info.get_hiid";
                case GetSsmInfo:
                    return "detect_info.get_ssm_info";
                case GetAppState:
                    return "detect_info.get_app_state";
                // Covers GetDetectInfo (0) and any unknown id, so an unrecognised value still
                // yields a valid command name.
                default:
                    return "detect_info.get_detect_info";
            }
        }
    }
}
