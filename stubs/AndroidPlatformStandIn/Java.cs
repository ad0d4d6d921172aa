// Stand-in for the Android platform APIs: the Java runtime types (java.lang, java.util, java.io) the app's Android classes call.
using System;
using System.Globalization;

namespace Java.Lang
{
    /// <summary>A Java object.</summary>
    public class Object : Android.Runtime.IJavaObject, IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>A Java exception.</summary>
    public class Exception : System.Exception
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    public interface ICharSequence
    {
    }

    /// <summary>java.lang.String.</summary>
    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value) => _value = value;

        public override string ToString() => _value;
    }

    /// <summary>java.lang.Boolean.</summary>
    public sealed class Boolean : Object
    {
        private readonly bool _value;

        private Boolean(bool value) => _value = value;

        public static Boolean ValueOf(bool value) => new(value);

        public bool BooleanValue() => _value;
    }
}

namespace Java.Util
{
    /// <summary>java.util.Locale: language and country; the phone's default one is settable.</summary>
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public string Language { get; }

        public string Country { get; }

        /// <summary>The phone's default locale (the system language setting).</summary>
        public static Locale Default { get; set; } = new("en", "US");
    }

    /// <summary>java.util.Calendar for the default locale: Sunday = 1 .. Saturday = 7.</summary>
    public sealed class Calendar : Java.Lang.Object
    {
        public static Calendar Instance => new();

        /// <summary>The first day of the week the default locale's region uses.</summary>
        public int FirstDayOfWeek
        {
            get
            {
                var locale = Locale.Default;
                var culture = CultureInfo.GetCultureInfo(string.IsNullOrEmpty(locale.Country) ? locale.Language : $"{locale.Language}-{locale.Country}");
                return (int)culture.DateTimeFormat.FirstDayOfWeek + 1;
            }
        }
    }
}

namespace Java.IO
{
    /// <summary>java.io.File: a path on the phone's file system.</summary>
    public sealed class File : Java.Lang.Object
    {
        public File(string pathname) => Path = pathname;

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }
}
