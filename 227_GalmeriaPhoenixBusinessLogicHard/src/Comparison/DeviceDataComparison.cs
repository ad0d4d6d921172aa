/*
 * Decides whether two DeviceData objects hold the same configuration while ignoring their fitting
 * ids and every end-user setting except a given list of shared ones. The public method clears the
 * ids for a while and swaps in filtered copies of the settings. It then runs a recursive
 * structural comparison and puts the originals back in a finally block. The comparison goes down
 * through a family of AreEqualCore overloads picked by static type, and PropertyBase values are
 * sent on by their exact runtime type to the matching typed overload. Both inputs are changed
 * during the call, so another thread reading them at the same time would see the cleared values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Comparison
{
    public static class DeviceDataComparison
    {
        /// <summary>
        /// Each entry in sharedEndUserSettingNamesUsedByDevice is a '/'-separated path inside the
        /// "global" settings scope. Example: two devices that differ only in fitting id and in a
        /// setting not on the list compare as equal.
        /// </summary>
        public static bool AreDeviceDataEqualWithoutFittingIdAndVolatileEndUserSettings(DeviceData x, DeviceData y,
            string[] sharedEndUserSettingNamesUsedByDevice)
        {
            // Two nulls count as equal and exactly one null as unequal; every overload below keeps
            // this rule.
            if (x == null)
            {
                return y == null;
            }
            if (y == null)
            {
                return false;
            }
            // Save the fitting ids and the settings objects first; the filtering below overwrites
            // the contents of the settings it works on, so it is given deep copies and the
            // original settings objects, which others may also hold, stay untouched.
            var expectedKey = x.FittingId;
            var actualKey = y.FittingId;
            var expectedEndUserSettings = x.EndUserSettings;
            var actualEndUserSettings = y.EndUserSettings;
            try
            {
                // With both ids set to Guid.Empty, the FittingId check in AreEqualCore(DeviceData)
                // passes whatever the real ids were.
                x.FittingId = Guid.Empty;
                y.FittingId = Guid.Empty;
                // The as cast gives null if Copy returns something other than a
                // DictionaryProperty. In that case filtering is skipped and that side compares as
                // having no settings.
                x.EndUserSettings = expectedEndUserSettings?.Copy() as DictionaryProperty;
                y.EndUserSettings = actualEndUserSettings?.Copy() as DictionaryProperty;
                if (x.EndUserSettings != null)
                {
                    // The filtered list replaces the whole top-level scope list, so scopes other
                    // than "global" drop out of the comparison.
                    x.EndUserSettings.Value = FilterSharedEndUserSettings(x.EndUserSettings, sharedEndUserSettingNamesUsedByDevice);
                }
                if (y.EndUserSettings != null)
                {
                    y.EndUserSettings.Value = FilterSharedEndUserSettings(y.EndUserSettings, sharedEndUserSettingNamesUsedByDevice);
                }
                return AreEqualCore(x, y);
            }
            finally
            {
                // The ids and settings are put back even when the filtering or the comparison
                // throws.
                x.FittingId = expectedKey;
                y.FittingId = actualKey;
                // Each device gets back the settings object it had before the call.
                x.EndUserSettings = expectedEndUserSettings;
                y.EndUserSettings = actualEndUserSettings;
            }
        }

        /// <summary>
        /// Returns a one-element scope list holding only the "global" scope, whose contents are cut
        /// down to the listed settings. Single throws InvalidOperationException when there is no
        /// scope keyed "global" or more than one. If the global scope's value is not a
        /// DictionaryProperty, an empty list comes back, and that device then compares as having no
        /// scopes at all.
        /// </summary>
        private static List<EusEntry> FilterSharedEndUserSettings(DictionaryProperty endUserSettings,
            string[] knownSharedEndUserSettingUtlNames)
        {
            var globalScope = endUserSettings.Value.Single(scope => scope.Key == "global");
            var filteredPsContent = new List<EusEntry>();
            if (!(globalScope.Value is DictionaryProperty globalScopeContent))
            {
                return filteredPsContent;
            }
            foreach (var sharedEndUserSettingUtlName in knownSharedEndUserSettingUtlNames)
            {
                // Example: "a/b" becomes ["a", "b"], which is passed as path parts to the
                // global-scope lookup.
                var utlFullPathNameParts = sharedEndUserSettingUtlName.Split('/');
                // Every lookup reads the settings before the global scope contents are overwritten
                // further down, so each name is looked up among the unfiltered values.
                if (!endUserSettings.TryGetGlobalPropertyValue(utlFullPathNameParts, out PropertyBase sharedEndUserSetting))
                {
                    // A setting found on only one device leaves the other side's list one entry
                    // shorter, and the count check in the List<EusEntry> overload then reports
                    // inequality.
                    continue;
                }
                // Entries are keyed by the setting's own Name and follow the order of the names
                // array. Both devices are filtered with the same array, so matching settings line
                // up by index for the order-sensitive list comparison.
                filteredPsContent.Add(new EusEntry(sharedEndUserSetting.Name, sharedEndUserSetting));
            }
            // This overwrites the contents of the global scope inside the settings object passed
            // in, which is the copy made by the caller.
            globalScopeContent.Value = filteredPsContent;
            return new List<EusEntry> { globalScope };
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first section that differs. The fitting ids checked
        /// first were already cleared by the public method.
        /// </summary>
        private static bool AreEqualCore(DeviceData x, DeviceData y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.FittingId == y.FittingId &&
                AreEqualCore(x.HipcConfiguration, y.HipcConfiguration) &&
                AreEqualCore(x.HiidSelection, y.HiidSelection) &&
                AreEqualCore(x.ProdRegs, y.ProdRegs) &&
                AreEqualCore(x.BusinessData, y.BusinessData) &&
                AreEqualCore(x.EndUserSettings, y.EndUserSettings);
        }

        private static bool AreEqualCore(HipcConfiguration x, HipcConfiguration y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return AreEqualCore(x.Properties, y.Properties);
        }

        private static bool AreEqualCore(HiidData x, HiidData y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Version == y.Version && AreEqualCore(x.Properties, y.Properties);
        }

        private static bool AreEqualCore(ProdRegs x, ProdRegs y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Version == y.Version && AreEqualCore(x.Units, y.Units) && AreEqualCore(x.Programs, y.Programs);
        }

        private static bool AreEqualCore(DictionaryProperty x, DictionaryProperty y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && AreEqualCore(x.Value, y.Value);
        }

        /// <summary>
        /// Dispatches on the exact runtime type, so two different runtime types return false before
        /// any value is looked at. A derived type of one of the listed classes matches no branch
        /// and reaches the throw below.
        /// </summary>
        private static bool AreEqualCore(PropertyBase x, PropertyBase y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            var xType = x.GetType();
            var yType = y.GetType();
            if (xType != yType)
            {
                return false;
            }
            if (xType == typeof(DictionaryProperty))
            {
                return AreEqualCore((DictionaryProperty)x, (DictionaryProperty)y);
            }
            if (xType == typeof(BooleanProperty))
            {
                return AreEqualCore((BooleanProperty)x, (BooleanProperty)y);
            }
            if (xType == typeof(DateTimeProperty))
            {
                return AreEqualCore((DateTimeProperty)x, (DateTimeProperty)y);
            }
            if (xType == typeof(DoubleProperty))
            {
                return AreEqualCore((DoubleProperty)x, (DoubleProperty)y);
            }
            if (xType == typeof(IntProperty))
            {
                return AreEqualCore((IntProperty)x, (IntProperty)y);
            }
            if (xType == typeof(MatrixDoubleProperty))
            {
                return AreEqualCore((MatrixDoubleProperty)x, (MatrixDoubleProperty)y);
            }
            if (xType == typeof(MatrixIntProperty))
            {
                return AreEqualCore((MatrixIntProperty)x, (MatrixIntProperty)y);
            }
            if (xType == typeof(SpectrumProperty))
            {
                return AreEqualCore((SpectrumProperty)x, (SpectrumProperty)y);
            }
            if (xType == typeof(StringProperty))
            {
                return AreEqualCore((StringProperty)x, (StringProperty)y);
            }
            if (xType == typeof(UIntProperty))
            {
                return AreEqualCore((UIntProperty)x, (UIntProperty)y);
            }
            if (xType == typeof(VectorDoubleProperty))
            {
                return AreEqualCore((VectorDoubleProperty)x, (VectorDoubleProperty)y);
            }
            if (xType == typeof(VectorIntProperty))
            {
                return AreEqualCore((VectorIntProperty)x, (VectorIntProperty)y);
            }
            if (xType == typeof(VectorStringProperty))
            {
                return AreEqualCore((VectorStringProperty)x, (VectorStringProperty)y);
            }
            if (xType == typeof(VersionProperty))
            {
                return AreEqualCore((VersionProperty)x, (VersionProperty)y);
            }
            // Only an instance whose type is exactly PropertyBase gets past this check; any other
            // type throws ArgumentException.
            if (xType != typeof(PropertyBase))
            {
                throw new ArgumentException("Unsupported 'Galmeria.Phoenix.PropertyBase' types for comparison." + $"x = '{xType}' and y = '{yType}'", nameof(x));
            }
            // A plain PropertyBase carries nothing compared here except its name.
            return x.Name == y.Name;
        }

        private static bool AreEqualCore(Unit x, Unit y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && AreEqualCore(x.Properties, y.Properties);
        }

        /// <summary>
        /// Slot and template are compared with ==, and then the units are compared pairwise in
        /// order.
        /// </summary>
        private static bool AreEqualCore(Program x, Program y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.ProgramSlot == y.ProgramSlot &&
                x.ProgramTemplate == y.ProgramTemplate &&
                AreEqualCore(x.Units, y.Units);
        }

        /// <summary>
        /// An entry matches only when both its key and its property value match.
        /// </summary>
        private static bool AreEqualCore(EusEntry x, EusEntry y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Key == y.Key && AreEqualCore(x.Value, y.Value);
        }

        /// <summary>
        /// The scalar property overloads from here on compare the name and then the value with ==.
        /// </summary>
        private static bool AreEqualCore(BooleanProperty x, BooleanProperty y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && x.Value == y.Value;
        }

        private static bool AreEqualCore(DateTimeProperty x, DateTimeProperty y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && x.Value == y.Value;
        }

        private static bool AreEqualCore(DoubleProperty x, DoubleProperty y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && x.Value == y.Value;
        }

        private static bool AreEqualCore(IntProperty x, IntProperty y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && x.Value == y.Value;
        }

        /// <summary>
        /// Matrix and vector properties compare the name and then their values element by element
        /// through the array overloads below.
        /// </summary>
        private static bool AreEqualCore(MatrixDoubleProperty x, MatrixDoubleProperty y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && AreEqualCore(x.Value, y.Value);
        }

        private static bool AreEqualCore(MatrixIntProperty x, MatrixIntProperty y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && AreEqualCore(x.Value, y.Value);
        }

        private static bool AreEqualCore(SpectrumProperty x, SpectrumProperty y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && AreEqualCore(x.Value, y.Value);
        }

        /// <summary>
        /// Frequencies and values must both match element by element; either one differing makes
        /// the spectra unequal.
        /// </summary>
        private static bool AreEqualCore(Spectrum x, Spectrum y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return AreEqualCore(x.Frequencies, y.Frequencies) && AreEqualCore(x.Values, y.Values);
        }

        private static bool AreEqualCore(StringProperty x, StringProperty y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && x.Value == y.Value;
        }

        private static bool AreEqualCore(UIntProperty x, UIntProperty y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && x.Value == y.Value;
        }

        private static bool AreEqualCore(VectorDoubleProperty x, VectorDoubleProperty y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && AreEqualCore(x.Value, y.Value);
        }

        private static bool AreEqualCore(VectorIntProperty x, VectorIntProperty y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && AreEqualCore(x.Value, y.Value);
        }

        private static bool AreEqualCore(VectorStringProperty x, VectorStringProperty y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && AreEqualCore(x.Value, y.Value);
        }

        /// <summary>
        /// Both Value and ValueForXml must be equal, so two properties with the same Value but
        /// different ValueForXml count as different.
        /// </summary>
        private static bool AreEqualCore(VersionProperty x, VersionProperty y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.Name == y.Name && x.Value == y.Value && x.ValueForXml == y.ValueForXml;
        }

        /// <summary>
        /// Walks both sequences together and returns false at the first differing element or when
        /// one ends first. Example: [1, 2] against [1, 2, 3] fails on the final MoveNext check.
        /// </summary>
        private static bool AreEqualCore(IEnumerable<byte> x, IEnumerable<byte> y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            using (IEnumerator<byte> expected = x.GetEnumerator())
            using (IEnumerator<byte> actual = y.GetEnumerator())
            {
                while (expected.MoveNext())
                {
                    if (!actual.MoveNext() || expected.Current != actual.Current)
                    {
                        return false;
                    }
                }
                if (actual.MoveNext())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Lengths are compared first, and then the elements are compared pairwise by index, so
        /// order matters.
        /// </summary>
        private static bool AreEqualCore(PropertyBase[] x, PropertyBase[] y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            if (x.Length != y.Length)
            {
                return false;
            }
            for (int i = 0; i < x.Length; i++)
            {
                if (!AreEqualCore(x[i], y[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Order-sensitive. The same units in a different order compare as unequal.
        /// </summary>
        private static bool AreEqualCore(IEnumerable<Unit> x, IEnumerable<Unit> y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            using (IEnumerator<Unit> expected = x.GetEnumerator())
            using (IEnumerator<Unit> actual = y.GetEnumerator())
            {
                while (expected.MoveNext())
                {
                    if (!actual.MoveNext() || !AreEqualCore(expected.Current, actual.Current))
                    {
                        return false;
                    }
                }
                if (actual.MoveNext())
                {
                    return false;
                }
            }
            return true;
        }

        private static bool AreEqualCore(IEnumerable<Program> x, IEnumerable<Program> y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            using (IEnumerator<Program> expected = x.GetEnumerator())
            using (IEnumerator<Program> actual = y.GetEnumerator())
            {
                while (expected.MoveNext())
                {
                    if (!actual.MoveNext() || !AreEqualCore(expected.Current, actual.Current))
                    {
                        return false;
                    }
                }
                if (actual.MoveNext())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The count check returns early for lists of different size before any entry is compared.
        /// </summary>
        private static bool AreEqualCore(List<EusEntry> x, List<EusEntry> y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            if (x.Count != y.Count)
            {
                return false;
            }
            using (List<EusEntry>.Enumerator expected = x.GetEnumerator())
            using (List<EusEntry>.Enumerator actual = y.GetEnumerator())
            {
                while (expected.MoveNext())
                {
                    if (!actual.MoveNext() || !AreEqualCore(expected.Current, actual.Current))
                    {
                        return false;
                    }
                }
                if (actual.MoveNext())
                {
                    return false;
                }
            }
            return true;
        }

        private static bool AreEqualCore(IEnumerable<PropertyBase> x, IEnumerable<PropertyBase> y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            using (IEnumerator<PropertyBase> expected = x.GetEnumerator())
            using (IEnumerator<PropertyBase> actual = y.GetEnumerator())
            {
                while (expected.MoveNext())
                {
                    if (!actual.MoveNext() || !AreEqualCore(expected.Current, actual.Current))
                    {
                        return false;
                    }
                }
                if (actual.MoveNext())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rows are compared one by one through the double[] overload, so rows of different lengths
        /// are allowed as long as both sides match row for row.
        /// </summary>
        private static bool AreEqualCore(double[][] x, double[][] y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            if (x.Length != y.Length)
            {
                return false;
            }
            for (int i = 0; i < x.Length; i++)
            {
                if (!AreEqualCore(x[i], y[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Elements must be exactly equal with no tolerance. A NaN never equals itself, so arrays
        /// holding NaN at the same index compare as unequal.
        /// </summary>
        private static bool AreEqualCore(double[] x, double[] y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            if (x.Length != y.Length)
            {
                return false;
            }
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] != y[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static bool AreEqualCore(int[][] x, int[][] y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            if (x.Length != y.Length)
            {
                return false;
            }
            for (int i = 0; i < x.Length; i++)
            {
                if (!AreEqualCore(x[i], y[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool AreEqualCore(int[] x, int[] y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            if (x.Length != y.Length)
            {
                return false;
            }
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] != y[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// String == is an ordinal, case-sensitive comparison, and two null elements count as
        /// equal.
        /// </summary>
        private static bool AreEqualCore(string[] x, string[] y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            if (x.Length != y.Length)
            {
                return false;
            }
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] != y[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Order-insensitive. Equal counts plus every key of x being found in y with an equal value
        /// together mean both dictionaries have the same key set.
        /// </summary>
        private static bool AreEqualCore(IDictionary<string, PropertyBase> x, IDictionary<string, PropertyBase> y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }
            if (x.Count != y.Count)
            {
                return false;
            }
            foreach (var xEntry in x)
            {
                if (!y.TryGetValue(xEntry.Key, out PropertyBase yValue))
                {
                    return false;
                }
                if (!AreEqualCore(xEntry.Value, yValue))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
