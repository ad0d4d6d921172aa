/*
 * Names the UTL characteristics as strings: four server inputs, four server outputs, four server
 * event outputs, and the CocInfo, GattInfo and Control characteristics. Service points at
 * GattServices.Utl, and Version is a second name for GattInfo, so both constants hold the same
 * string. Inputs, Outputs and ServerEventOutputs each list their group by index 0 to 3, so entry i
 * of each list is the constant ending in i.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService
{
    public static class UtlServiceCharacteristic
    {
        public const string ServerInput0 = "855C8579-17B7-40A8-BE4F-AD574357F797";
        public const string ServerInput1 = "6D6A8B8F-544E-4EF1-BE91-C60DB8E70884";
        public const string ServerInput2 = "F6C47754-8BD2-4CC2-BF0B-FDEE78FA812E";
        public const string ServerInput3 = "46C9AFB1-8FA2-4594-AB2E-F5576F6BC484";

        public const string ServerOutput0 = "5EB7FF93-EBEB-479C-85AB-526F25482545";
        public const string ServerOutput1 = "ED5F901B-FB08-452C-8D01-46B6C9C1BCC5";
        public const string ServerOutput2 = "80911332-EAD5-4DA0-9BFA-4D6286032E25";
        public const string ServerOutput3 = "689E73AF-BCAC-4280-920D-4710CE2FBB68";

        public const string ServerEventOutput0 = "4A3A476E-C652-4646-BE09-5367E5EE0DF5";
        public const string ServerEventOutput1 = "A5490146-C0D2-426A-A8CF-B2216F02E3EB";
        public const string ServerEventOutput2 = "3AFEC948-C3EB-4908-AE96-0FB8389DB0C6";
        public const string ServerEventOutput3 = "759FEDFE-AC3F-41C0-8896-D0A7646BFC8C";

        public const string CocInfo = "1845E2FB-F297-4E26-A38D-7FE9F02BF53D";
        public const string GattInfo = "E6C02A45-A0E5-41F2-9CD1-C1FAB9EC0C3E";
        public const string Control = "43C8465E-BA80-451D-8098-57716B4FDBE5";

        /// <summary>
        /// The UTL GATT service these characteristics belong to.
        /// </summary>
        public const string Service = GattServices.Utl;

        /// <summary>
        /// The characteristic read for the UTL version, followed by the GATT info.
        /// </summary>
        public const string Version = GattInfo;

        public static IReadOnlyList<string> Inputs { get; } = new[]
        {
            ServerInput0,
            ServerInput1,
            ServerInput2,
            ServerInput3
        };

        public static IReadOnlyList<string> Outputs { get; } = new[]
        {
            ServerOutput0,
            ServerOutput1,
            ServerOutput2,
            ServerOutput3
        };

        public static IReadOnlyList<string> ServerEventOutputs { get; } = new[]
        {
            ServerEventOutput0,
            ServerEventOutput1,
            ServerEventOutput2,
            ServerEventOutput3
        };

        /// <summary>
        /// Holds eight entries: inputs and outputs 0 to 2, GattInfo and Control; index 3 of each
        /// group, the event outputs and CocInfo are absent, so code iterating AllValues does not
        /// reach them.
        /// </summary>
        public static IReadOnlyList<string> AllValues { get; } = new[]
        {
            ServerInput0,
            ServerInput1,
            ServerInput2,
            ServerOutput0,
            ServerOutput1,
            ServerOutput2,
            GattInfo,
            Control
        };
    }
}
