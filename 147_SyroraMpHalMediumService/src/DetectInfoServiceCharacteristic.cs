/*
 * Holds the UUID strings of three characteristics under readable names, with AllValues listing all
 * three in declaration order so callers can iterate over the set.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService
{
    public static class DetectInfoServiceCharacteristic
    {
        public const string Version = "C7E127D3-0215-43E6-BC26-3F331D3747A2";
        public const string DataRequest = "19D82B8B-F66F-43DF-A843-8508E2DA564A";
        public const string DataResponse = "6C9BB68D-1E4E-4073-944F-6B06D849446D";

        public static IReadOnlyList<string> AllValues { get; } = new[]
        {
            Version,
            DataRequest,
            DataResponse
        };
    }
}
