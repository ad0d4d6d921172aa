/*
 * Deep-copies a FamilyKey array: null stays null, empty becomes the shared empty array, and
 * otherwise each key is cloned.
 */
using System;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

internal static class FamilyKeyExtensions
{
    internal static FamilyKey[] CloneFamilies(this FamilyKey[] input)
        => input == null ? null : input.Length == 0 ? Array.Empty<FamilyKey>() : input.Select(x => x.Clone()).ToArray();
}
