using System;

namespace Galmeria.DataDriven.Analytics.Base
{
    /// <summary>
    /// Data-dictionary entry of an event class or property: what the data is for, how sensitive it
    /// is (<see cref="Sensitivity"/>) and from which release it is sent.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
    public sealed class GodzillaDataDictionaryAttribute : Attribute
    {
        public string Comment { get; set; }

        public string DataSensitivity { get; set; }

        public string Purpose { get; set; }

        public string ValidFrom { get; set; }
    }

    /// <summary>
    /// Sensitivity labels of data-dictionary entries; the spellings in use name the same few
    /// classes.
    /// </summary>
    public static class Sensitivity
    {
        public const string None = "None";
        public const string No = None;
        public const string NoPII = None;
        public const string ContainsNoPersonalData = None;
        public const string NonSensitive = "NonSensitive";
        public const string NON_SENSITIVE = NonSensitive;
        public const string Anonymous = "Anonymous";
        public const string NonPersonal = "NonPersonal";
        public const string Low = "Low";
        public const string Personal = "Personal";

        /// <summary>Labels of the analytics categories an entry belongs to.</summary>
        public static class GodzillaLabelCategory
        {
            public const string AppPerformanceMonitoring = "AppPerformanceMonitoring";
        }
    }
}
