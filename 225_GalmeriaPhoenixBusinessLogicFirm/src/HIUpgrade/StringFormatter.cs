using System;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

/// <summary>
/// A class containing a few functions to convert string formats used internally in upgrade manager.
/// 
/// Buisness logic likes to use '.' in versions where the cloud prefers ','.
/// Version applications like to hide no-set digits, while PrintAssemblyVersion will just print -1 when no specified.
/// 
/// These functions convert different formats, to make these things agree.
/// </summary>
internal static class StringFormatter {
    /// <summary>
    /// Takes a string like "[2,4,6]" and returns a .Net version. If build number is absent from the cloud version, build will be -1.
    /// If any other combination of originally absent numbers should exist the behaviour for these are unspecified. 
    /// </summary>
    /// <param name="version">A version string from the cloud</param>
    /// <returns>Converted .Net version object</returns>
    /// <exception cref="FormatException">The function dont know how to handle the convertion.</exception>
    public static Version DecodeCloudVersionString(string version) {
        // Null or empty input throws instead of returning a default version.
        if (string.IsNullOrEmpty(version)) {
            throw new FormatException("Unknown format of version received from the cloud service");
        }
        // Strips brackets and turns commas into dots, e.g. "[2,4,6]" becomes "2.4.6".
        version = version.Trim(new char[]{'[',']'}).Replace(',', '.');
        if (Version.TryParse(version, out var v)) {
            return v;
        }
        throw new FormatException("Unknown format of version received from the cloud service");
	}

	/// <summary>
	/// Converts a version string to the string used by the cloud.
	/// </summary>
	/// <param name="version">A version string using '.' as separator</param>
	/// <returns>The cloud string format version of the version string.</returns>
	public static string? ConvertToCloudVersion(string? version) {
		return string.IsNullOrEmpty(version) ? null : $"[{version.Replace(".", ",")}]";
	}

	/// <summary>
	/// Formats an app version for printing
	/// </summary>
	public static string FormatAppVersion(string version) {
        // Same decoding rules as DecodeCloudVersionString, but the result is printed with four
        // parts.
        if (string.IsNullOrEmpty(version)) {
            throw new FormatException("Unknown format of version received from the cloud service");
        }

        version = version.Trim(new char[] { '[', ']' }).Replace(',', '.');
        if (Version.TryParse(version, out var v)) {
            var str = v.ToString();
            if (v.Revision == -1) str += ".0";
            if (v.Build == -1) str += ".0";

            return str;
        }

        throw new FormatException("Unknown format of version received from the cloud service");
	}

	/// <summary>
	/// Formats an app version for printing
	/// </summary>
	public static string? FormatAppVersion(Version? version) {
		if (version == null) {
			return null;
		}

		string str = version.ToString();
		if (version.Revision == -1) str += ".0";
		if (version.Build == -1) str += ".0";

		return ConvertToCloudVersion(str);
	}

	/// <summary>
	/// When a serial number is not set, a device will use the string "0"
	/// </summary>
	/// <param name="serialString">a serial string, that may contain null</param>
	public static string HandleNullSerial(string serialString) => serialString ?? "0";
}
