/*
 * Shared string constants. The property type names are matched against a ProdRegs property
 * definition's Type in GetPropertyType. The scope names are compared with a unit's scope, and
 * General selects shared end-user setting units. The four Undefined HIPC identifiers, plus
 * "HIPC.Unknown", are gathered in NonAcousticsValues.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
    internal static class Constants
    {
        /// <summary>
        /// A definition's Type string must equal one of these exactly, or GetPropertyType throws.
        /// </summary>
        public const string PropertyInt = "Int";
        public const string PropertyVectorInt = "VectorInt";
        public const string PropertyMatrixInt = "MatrixInt";
        public const string PropertyDouble = "Double";
        public const string PropertyVectorDouble = "VectorDouble";
        public const string PropertyMatrixDouble = "MatrixDouble";
        public const string PropertyString = "String";
        public const string PropertyBoolean = "Boolean";
        public const string PropertySpectrum = "Spectrum";
        public const string GeneralUnitScope = "General";
        public const string ProgramUnitScope = "Program";
        public const string HookNone = "HIPC.Hook.Undefined";
        public const string TubingNone = "HIPC.Tubing.Undefined";
        public const string VentNone = "HIPC.Vent.Undefined";
        public const string AttachmentMethodNone = "HIPC.AttachmentMethod.Undefined";
        public static IReadOnlyList<string> NonAcousticsValues = new List<string> { HookNone, TubingNone, VentNone, AttachmentMethodNone, "HIPC.Unknown" };
    }
}
