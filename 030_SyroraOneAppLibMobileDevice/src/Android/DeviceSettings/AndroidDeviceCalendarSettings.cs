namespace Syrora.OneApp.Lib.MobileDevice.Android.DeviceSettings;

using Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;
// https://developer.android.com/reference/android/icu/util/Calendar#javadoc
// No Java Interop available for Android SDK - https://github.com/xamarin/xamarin-android/issues/5493
// https://learn.microsoft.com/en-us/dotnet/communitytoolkit/maui/quickstarts/use-native-libraries?tabs=android#access-the-native-library
public sealed class AndroidDeviceCalendarSettings : IDeviceCalendarSettings
{
    /// <summary>
    /// Example: a locale starting on Monday gives Java 2, which becomes DayOfWeek.Monday (1).
    /// </summary>
    public DayOfWeek GetFirstDayOfWeek()
    {
        // Android's week is Sunday = 1 while .NET is Sunday = 0
        return (DayOfWeek)(Java.Util.Calendar.Instance.FirstDayOfWeek - 1);
    }
}
